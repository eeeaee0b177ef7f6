/*
 * Asset describing one level environment: the names of its background and campaign scenes, and
 * prefabs for the start beam, end burst, grid and each block type. It also holds the in-game UI
 * sprites and the block spawn particle. Fields are set in the inspector and read through getters
 * that return the stored references, not copies. Changing a returned prefab group or sprite set
 * therefore changes the shared asset in memory.
 */
using System;
using UnityEngine;
using UnityLib;

[CreateAssetMenu]
public class LevelEnvironmentSettingsScriptableObject : ScriptableObject
{
	/// <summary>
	/// Only the scene name strings have getters; the scene object fields below and here are not
	/// exposed by this class.
	/// </summary>
	[SerializeField] UnityEngine.Object backgroundScene;
	[SerializeField] string backgroundSceneName;

	[SerializeField] UnityEngine.Object campaignScene;
	[SerializeField] string campaignSceneName;

	[SerializeField] GameObject startBeamPrefab;
	[SerializeField] GameObject endBurstPrefab;

	[SerializeField] GameObject gridPrefab;

	/// <summary>
	/// A serializable nested class, so the inspector groups the five block prefabs under one field.
	/// </summary>
	[Serializable]
	public class LevelBlockMeshPrefabs
	{
		[SerializeField] public GameObject walkableBlock;
		[SerializeField] public GameObject startBlock;
		[SerializeField] public GameObject endBlock;
		[SerializeField] public GameObject lowerActivateBlock;
		[SerializeField] public GameObject batteryActivateBlock;

	}
	[SerializeField] LevelEnvironmentSettingsScriptableObject.LevelBlockMeshPrefabs blockPrefabs;

	/// <summary>
	/// Sprites for the program panels and the command buttons. Each command sprite has a highlight
	/// partner, and the play button has separate start and stop sprites.
	/// </summary>
	[Serializable]
	public class UISprites
	{
		[SerializeField] public Sprite mainMemoryPanelSprite;
		[SerializeField] public Sprite function1PanelSprite;
		[SerializeField] public Sprite function2PanelSprite;
		[SerializeField] public Sprite playButtonSpriteStart;
		[SerializeField] public Sprite playButtonSpriteStop;
		[SerializeField] public Sprite forwardSprite;
		[SerializeField] public Sprite forwardSpriteHighlight;
		[SerializeField] public Sprite turnRightSprite;
		[SerializeField] public Sprite turnRightSpriteHighlight;
		[SerializeField] public Sprite turnLeftSprite;
		[SerializeField] public Sprite turnLeftSpriteHighlight;
		[SerializeField] public Sprite activateSprite;
		[SerializeField] public Sprite activateSpriteHighlight;
		[SerializeField] public Sprite jumpSprite;
		[SerializeField] public Sprite jumpSpriteHighlight;
		[SerializeField] public Sprite function1Sprite;
		[SerializeField] public Sprite function1SpriteHighlight;
		[SerializeField] public Sprite function2Sprite;
		[SerializeField] public Sprite function2SpriteHighlight;
	}
	[SerializeField] LevelEnvironmentSettingsScriptableObject.UISprites inGameUISprites;
	[SerializeField] ParticleSystem levelBlockSpawnParticle;// Block spawn particle

	public string BackgroundSceneName
	{
		get
		{
			return backgroundSceneName;
		}
	}

	public string CampaignSceneName
	{
		get
		{
			return campaignSceneName;
		}
	}

	public GameObject StartBeamPrefab
	{
		get
		{
			return startBeamPrefab;
		}
	}

	public GameObject EndBurstPrefab
	{
		get
		{
			return endBurstPrefab;
		}
	}

	public GameObject GridPrefab
	{
		get
		{
			return gridPrefab;
		}
	}

	public LevelBlockMeshPrefabs BlockPrefabs
	{
		get
		{
			return blockPrefabs;
		}
	}

	public ParticleSystem LevelBlockSpawnParticle
	{
		get
		{
			return levelBlockSpawnParticle;
		}
	}

	public UISprites InGameUISprites
	{
		get
		{
			return inGameUISprites;
		}
	}
}

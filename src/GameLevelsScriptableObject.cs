/*
 * Asset, creatable from the Unity editor's Create menu, that lists the game's levels grouped into
 * sections. Each level pairs a scene reference, a name and an environment settings asset. Each
 * section also keeps a completion flag and an unlocked level number that starts at 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class GameLevelsScriptableObject : ScriptableObject
{
	[System.Serializable]
	public class Level
	{
		[SerializeField] UnityEngine.Object scene;
		[SerializeField] string name;
		[SerializeField] LevelEnvironmentSettingsScriptableObject levelSettings;

		public Level()
		{
		}

		public string Name
		{
			get
			{
				return name;
			}

			set
			{
				name = value;
			}
		}

		public LevelEnvironmentSettingsScriptableObject LevelSettings
		{
			get
			{
				return levelSettings;
			}
		}
	}
	
	[Serializable]
	public class Section
	{
		[SerializeField] string name;
		[SerializeField] List<Level> levels;
		[SerializeField] public bool sectionComplete = false;
		[SerializeField] public int unlockedLevel = 1;
		
		public List<Level> Levels
		{
			get
			{
				return levels;
			}
		}
	}
	
	[SerializeField] List<Section> sections;
	
	public List<Section> Sections
	{
		get
		{
			return sections;
		}
	}
	
	/// <summary>
	/// Adds up the level counts of all sections, so sections of 5 and 3 levels give 8. A null
	/// section list or level list throws while summing.
	/// </summary>
	public int LevelCount
	{
		get
		{
			int count = 0;
			
			foreach (Section section in Sections)
			{
				count += section.Levels.Count;
			}
			
			return count;
		}
	}
}

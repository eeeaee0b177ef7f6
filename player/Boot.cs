// The start: does the Unity player's part for Compubot on the engine stand-in. It builds what the
// boot scene and the project's assets would hold (the Managers object, its 17 manager prefabs and
// the data they need, in their plainest form: blank models, placeholder clips) and then the game
// runs from Managers.Awake.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Startup
{
	/// <summary>
	/// Builds the Managers prefab by hand and then instantiates it. Every reference a manager needs
	/// is written by reflection through Set, so each field name here must match the manager classes
	/// exactly.
	/// </summary>
	public static class Boot
	{
		/// <summary>
		/// The level count is SectionCount × LevelsPerSection: 4 × 3 = 12 levels, named Level_1_1
		/// through Level_4_3.
		/// </summary>
		public const int SectionCount = 4;
		public const int LevelsPerSection = 3;
		public const string FirstScene = "SplashScreen";

		/// <summary>
		/// Assigned while the prefab is built and null until Start has run.
		/// </summary>
		public static GameLevelsScriptableObject Levels { get; private set; }

		/// <summary>
		/// Example: LevelName(2, 3) gives "Level_2_3", and BackgroundSceneName(2) gives
		/// "LevelBackground2".
		/// </summary>
		public static string LevelName(int section, int level) { return "Level_" + section + "_" + level; }
		public static string BackgroundSceneName(int section) { return "LevelBackground" + section; }
		public static string CampaignSceneName(int section) { return "LevelSelectScreenSection" + section; }

		// Resets the engine, opens the first scene and puts the Managers object in it (its Awake boots the game).
		public static Managers Start(string persistentDataPath = null, string firstScene = FirstScene)
		{
			// Reset comes first so that everything built below belongs to the fresh engine and its
			// first scene.
			Engine.Reset(firstScene, persistentDataPath);
			Engine.Layers[8] = "ScrollMenu"; // the project's user layer for ScrollableMenu's items and camera
			GameObject managersPrefab;
			// The prefab is built inside this using block, and the block is disposed before the
			// prefab is copied into the scene below.
			using (Engine.BuildingPrefabs())
			{
				managersPrefab = BuildManagersPrefab();
			}
			GameObject managers = Object.Instantiate(managersPrefab);
			managers.name = "Managers";
			// Returns the Managers component of the copy, not of the prefab.
			return managers.GetComponent<Managers>();
		}

		private static GameObject BuildManagersPrefab()
		{
			// Levels must be assigned before the LevelManager setup further down reads it.
			Levels = BuildLevels();
			GameObject root = new GameObject("Managers");
			Managers managers = root.AddComponent<Managers>();
			// ManagerPrefabs is a non-public nested type reached by reflection. The true argument
			// lets Activator use a non-public constructor.
			System.Type prefabsType = typeof(Managers).GetNestedType("ManagerPrefabs", BindingFlags.NonPublic);
			object prefabs = System.Activator.CreateInstance(prefabsType, true);
			// Each manager gets its own GameObject, and the EventSystem goes on a child of it.
			Set(prefabs, "EventSystemManager", Manager<EventSystemManager>(m => Child(m.gameObject, "EventSystem").AddComponent<EventSystem>()));
			Set(prefabs, "SceneManagerExtensions", Manager<SceneManagerExtensions>());
			Set(prefabs, "AudioSourceManager", Manager<UnityLib.AudioSourceManager>());
			Set(prefabs, "AudioClipManager", Manager<AudioClipManager>(m =>
			{
				foreach (string list in new[] { "ButtonPressClips", "UIClips", "CreatureClips", "SFXClips" })
				{
					// Each list gets one one-second clip named without its "Clips" suffix; for
					// example, "SFXClips" gives "SFX".
					Set(m, list, new List<AudioClip> { AudioClip.CreatePlaceholder(list.Replace("Clips", ""), 1f) });
				}
			}));
			Set(prefabs, "SceneManager", Manager<SS.SceneManager>());
			Set(prefabs, "ButtonControllerManager", Manager<ButtonControllerManager>());
			Set(prefabs, "RobotPartManager", Manager<RobotPartManager>());
			Set(prefabs, "RobotFileLoaderManager", Manager<RobotFileLoaderManager>());
			Set(prefabs, "HUDManager", Manager<HUDManager>(m =>
			{
				m.gameObject.AddComponent<Canvas>();
				Set(m, "genericText", Child(m.gameObject, "GenericText").AddComponent<Text>());
				Set(m, "mLevelDisplayText", Child(m.gameObject, "LevelDisplayText").AddComponent<Text>());
			}));
			Set(prefabs, "PhotoFileManager", Manager<PhotoFileManager>());
			Set(prefabs, "LevelManager", Manager<LevelManager>(m => Set(m, "mGameLevelsScriptableObject", Levels)));
			Set(prefabs, "TimeManager", Manager<TimeManager>());
			Set(prefabs, "ARManager", Manager<ARManager>(m =>
			{
				GameObject info = new GameObject("ARInformationImage");
				info.AddComponent<Image>();
				Set(m, "mARInformationImagePrefab", info);
			}));
			Set(prefabs, "SelectedRobotManager", Manager<SelectedRobotManager>(m =>
			{
				Set(m, "mPALPlayerPrefab", RobotModel<PalRobotAnimatorController>("PAL"));
				GameObject mouse = RobotModel<RoboMouseAnimatorController>("RoboMouse");
				// RoboMouse's walking sound plays from an AudioSource on the model itself.
				Set(mouse.GetComponent<RoboMouseAnimatorController>(), "mWalkingSource", mouse.AddComponent<AudioSource>());
				Set(m, "mRoboMousePrefab", mouse);
			}));
			Set(prefabs, "UIManager", Manager<UIManager>(m =>
			{
				GameObject commandUI = new GameObject("CommandUI");
				commandUI.AddComponent<Image>();
				Set(m, "mCommandUIPrefab", commandUI);
			}));
			Set(prefabs, "OptionManager", Manager<OptionsManager>());
			Set(prefabs, "AudioActionHolderManager", Manager<AudioActionHolderManager>(m =>
			{
				// The cube-fall sound is a half-second clip played in the SFX pool.
				PlayAudioClipActionHolder cubeFall = Child(m.gameObject, "CubeFallAudio").AddComponent<PlayAudioClipActionHolder>();
				cubeFall.ClipToPlay = AudioClip.CreatePlaceholder("CubeFall", 0.5f);
				cubeFall.PoolId = AudioPools.SFX;
				m.mCubeFallAudioAction = cubeFall;
			}));
			// Written last, after every manager field has been filled.
			Set(managers, "managerPrefabs", prefabs);
			return root;
		}

		// The levels asset: SectionCount worlds of LevelsPerSection levels, each world with its environment settings.
		private static GameLevelsScriptableObject BuildLevels()
		{
			// Builds one environment asset per section, shared by all three of that section's
			// levels. Every section gets the same blank models but its own scene names.
			GameLevelsScriptableObject levels = ScriptableObject.CreateInstance<GameLevelsScriptableObject>();
			levels.name = "GameLevels";
			List<GameLevelsScriptableObject.Section> sections = new List<GameLevelsScriptableObject.Section>();
			for (int s = 1; s <= SectionCount; s++)
			{
				LevelEnvironmentSettingsScriptableObject environment = ScriptableObject.CreateInstance<LevelEnvironmentSettingsScriptableObject>();
				environment.name = "Environment" + s;
				Set(environment, "backgroundSceneName", BackgroundSceneName(s));
				Set(environment, "campaignSceneName", CampaignSceneName(s));
				Set(environment, "startBeamPrefab", Model("StartBeam"));
				Set(environment, "endBurstPrefab", Model("EndBurst"));
				Set(environment, "gridPrefab", Model("Grid"));
				LevelEnvironmentSettingsScriptableObject.LevelBlockMeshPrefabs blocks = new LevelEnvironmentSettingsScriptableObject.LevelBlockMeshPrefabs();
				blocks.walkableBlock = Model("WalkableBlock");
				blocks.startBlock = Model("StartBlock");
				blocks.endBlock = Model("EndBlock");
				blocks.lowerActivateBlock = Model("LowerActivateBlock");
				blocks.batteryActivateBlock = BatteryBlock();
				Set(environment, "blockPrefabs", blocks);
				Set(environment, "levelBlockSpawnParticle", Model("BlockSpawnParticle").AddComponent<ParticleSystem>());

				GameLevelsScriptableObject.Section section = new GameLevelsScriptableObject.Section();
				Set(section, "name", "World " + s);
				List<GameLevelsScriptableObject.Level> sectionLevels = new List<GameLevelsScriptableObject.Level>();
				for (int l = 1; l <= LevelsPerSection; l++)
				{
					GameLevelsScriptableObject.Level level = new GameLevelsScriptableObject.Level();
					level.Name = LevelName(s, l);
					// All levels of a section reference the same environment object, so a change
					// to it shows up in each of them.
					Set(level, "levelSettings", environment);
					sectionLevels.Add(level);
				}
				Set(section, "levels", sectionLevels);
				sections.Add(section);
			}
			Set(levels, "sections", sections);
			return levels;
		}

		// The battery block's mesh: its battery hides (and its particle plays) when the block is activated.
		private static GameObject BatteryBlock()
		{
			// The children fill the battery mesh's serialized references, and the particle lives
			// on its own child.
			GameObject model = Model("BatteryActivateBlock");
			LevelBlockMeshBattery mesh = model.AddComponent<LevelBlockMeshBattery>();
			Set(mesh, "mMeshObject", Child(model, "Mesh"));
			Set(mesh, "mGlowObject", Child(model, "Glow"));
			Set(mesh, "mBatteryObject", Child(model, "Battery"));
			Set(mesh, "mActivateParticleEffect", Child(model, "BatteryParticle").AddComponent<ParticleSystem>());
			return model;
		}

		/// <summary>
		/// The Animator is added before the controller, which requires one and looks it up in Awake
		/// when none is serialized.
		/// </summary>
		private static GameObject RobotModel<TAnimator>(string name) where TAnimator : PalAnimatorController
		{
			GameObject model = Model(name);
			model.AddComponent<Animator>();
			model.AddComponent<TAnimator>();
			return model;
		}

		// A blank model: art is not shipped, so a unit cube's renderer stands for it.
		private static GameObject Model(string name)
		{
			GameObject model = new GameObject(name);
			model.AddComponent<MeshFilter>();
			model.AddComponent<MeshRenderer>();
			return model;
		}

		private static TManager Manager<TManager>(System.Action<TManager> setUp = null) where TManager : MonoBehaviour
		{
			// The GameObject takes the type's name, such as "HUDManager". setUp runs before the
			// manager is returned and stored.
			TManager manager = new GameObject(typeof(TManager).Name).AddComponent<TManager>();
			if (setUp != null)
			{
				setUp(manager);
			}
			return manager;
		}

		private static GameObject Child(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			// Passing false keeps the child's local position, rotation and scale as they are,
			// instead of preserving its world placement.
			child.transform.SetParent(parent.transform, false);
			return child;
		}

		// Sets a serialized field as the inspector would.
		public static void Set(object target, string field, object value)
		{
			// Walks up the base types because GetField on a derived type does not return private
			// fields declared in a base class.
			for (System.Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (info != null)
				{
					info.SetValue(target, value);
					return;
				}
			}
			// Reached when no type in the chain declares the field, for example a misspelt name.
			// Nothing is written in that case.
			throw new System.MissingFieldException(target.GetType().Name, field);
		}
	}
}

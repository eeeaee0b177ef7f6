/*
 * Builds each scene in code as its scene file would, then drives menus, maps, level loading,
 * progress and action holders through the game's managers. Obj, Add and Wired create GameObjects
 * and store them in mParts by name, so later steps and assertions find them with Part; a second
 * object of the same name replaces the first entry. Each test boots TestGame and registers
 * builders with TestGame.OnSceneLoaded or SceneManager.sceneLoaded. It then loads scenes through
 * Managers.Scene or action holders and steps Engine by frames or seconds. Results are read from
 * scene names, PlayerPrefs keys, Engine.OpenedUrls, Engine.Logs and whether parts are shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityLib;
using Xunit;

namespace Compubot.Tests
{
	// Jobs 2-7, 31, 32: scenes, menus, world and level maps, progress, action holders.
	public class NavigationTests
	{
		#region Scene building (what the scene files would hold)
		// Every object built for a scene, by name.
		readonly Dictionary<string, GameObject> mParts = new Dictionary<string, GameObject>();

		/// <summary>
		/// Throws KeyNotFoundException for a name not built in this test.
		/// </summary>
		GameObject Part(string name) { return mParts[name]; }

		/// <summary>
		/// Returns null when the named object has no T.
		/// </summary>
		T Part<T>(string name) where T : Component { return mParts[name].GetComponent<T>(); }

		GameObject Obj(string name, GameObject parent = null)
		{
			// Indexer assignment rather than Add, so a repeated name, such as UI on each level
			// load, replaces the older entry instead of throwing.
			GameObject go = mParts[name] = new GameObject(name);
			// worldPositionStays is false, so the child keeps its default local placement under
			// the parent.
			if (parent != null) go.transform.SetParent(parent.transform, false);
			return go;
		}

		T Add<T>(string name, GameObject parent = null) where T : Component { return Obj(name, parent).AddComponent<T>(); }

		// A component whose serialized fields are set before its Awake, as a scene file loads it.
		T Wired<T>(string name, Action<T> wire = null, GameObject parent = null) where T : Component
		{
			GameObject go = Obj(name, parent);
			// An inactive GameObject doesn't run Awake on AddComponent; Awake runs at
			// SetActive(true) after wire, so it already sees the wired fields.
			go.SetActive(false);
			T component = go.AddComponent<T>();
			// wire may build further parts with Obj, Add or Wired, and those go into mParts as
			// well.
			if (wire != null) wire(component);
			go.SetActive(true);
			return component;
		}

		/// <summary>
		/// Fills a field by name through Startup.Boot.Set, as the level object tests do.
		/// </summary>
		static void Set(object target, string field, object value) { Startup.Boot.Set(target, field, value); }

		PlayAudioClipActionHolder Audio(string clip)
		{
			PlayAudioClipActionHolder audio = Add<PlayAudioClipActionHolder>(clip);
			// Each clip lasts 100 seconds, longer than any wait in these tests.
			audio.ClipToPlay = AudioClip.CreatePlaceholder(clip, 100f);
			return audio;
		}

		/// <summary>
		/// Counts a clip as playing when Managers.AudioSource hands back a source for it.
		/// </summary>
		static bool Playing(PlayAudioClipActionHolder audio) { return Managers.AudioSource.GetAudioSource(audio.ClipToPlay, true) != null; }

		// An action whose run shows in Engine.OpenedUrls.
		OpenURLAction Url(string url)
		{
			OpenURLAction action = Add<OpenURLAction>(url);
			action.URLtoVisit = url;
			return action;
		}

		/// <summary>
		/// Wraps a callback as the config's LoadCompleteCallback, which receives the loaded scene's
		/// controller.
		/// </summary>
		static SS.SceneLoadConfig Then(Action<SceneViewController> done) { return new SS.SceneLoadConfig() { LoadCompleteCallback = done }; }

		/// <summary>
		/// Only logs starting with "Error" fail the test; warnings and plain logs pass.
		/// </summary>
		static void NoErrors() { Assert.Empty(Engine.Logs.FindAll(log => log.StartsWith("Error"))); }

		/// <summary>
		/// After an overlay load, this stays the base scene while Managers.Scene.CurrentSceneName
		/// names the overlay; Loaded joins the two.
		/// </summary>
		static string Active { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

		// The main menu scene: its HUD, raise/lower and home/creation actions record their runs as URLs.
		MainMenuScene BuildMainMenu()
		{
			return Wired<MainMenuScene>("MainMenu", menu =>
			{
				Set(menu, "mRobotCreationManager", Add<RobotCreationManager>("CreationManager"));
				Set(menu, "mCreationHUD", Obj("CreationHUD").transform);
				Set(menu, "mCurrentCharacter", Add<RobotPartReplacer>("Robot"));
				// Each listed field gets an empty object named after the field itself, which is
				// why the tests check names such as mMainButtons.
				foreach (string name in new[] { "mRoboMouse", "mRoboMouseIcon", "mRobotIcon", "mQRObject", "mCameraObject", "mMainButtons", "mCreationPrompt", "mExtraIntroEffects" })
				{
					Set(menu, name, Obj(name));
				}
				Set(menu, "mRaiseCharacterAction", Url("raise"));
				Set(menu, "mLowerCharacterAction", Url("lower"));
				Set(menu, "mHomeHUDAction", Url("home"));
				Set(menu, "mCreationHUDAction", Url("creation"));
				// The tutorial and its list are built with Add, so their Awake runs before their
				// fields are set; only the menu itself is wired first.
				MenuTutorial tutorial = Add<MenuTutorial>("Tutorial");
				Set(tutorial, "mTextBG", Add<UnityEngine.UI.Image>("TextBG"));
				Set(tutorial, "mText", Add<UnityEngine.UI.Text>("Text"));
				Set(tutorial, "mTutorialList", Add<MenuTutorialList>("TutorialList"));
				// The list's final action opens "tutorial done", the tests' sign that the creation
				// tutorial ran to its end.
				Set(Part<MenuTutorialList>("TutorialList"), "mFinalAction", Url("tutorial done"));
				Set(menu, "mMainTutorial", tutorial);
				Set(menu, "mCreationPromptAudioAction", Audio("Prompt"));
				Set(menu, "mMainMenuMusic", Audio("MenuMusic"));
			});
		}

		// The world select: a camera at z -10 facing four stages on a row, each zooming the camera and loading its section's map.
		CampaignSelectScene BuildCampaignSelect()
		{
			Camera camera = Add<Camera>("Camera");
			camera.transform.position = new Vector3(0, 0, -10);
			List<CampaignStage> stages = new List<CampaignStage>();
			for (int i = 1; i <= 4; i++)
			{
				GameObject zoom = Obj("Zoom" + i);
				// Stages and their zoom targets are 3 apart at x -4.5, -1.5, 1.5 and 4.5; each
				// zoom target is 3 units in front of its stage, toward the camera.
				zoom.transform.position = new Vector3(i * 3 - 7.5f, 0, -3);
				// These callbacks capture the loop's single i; that works only because Wired runs
				// them at once, since a later call would see i as 5.
				stages.Add(Wired<CampaignStage>("Stage" + i, stage =>
				{
					stage.transform.position = new Vector3(i * 3 - 7.5f, 0, 0);
					// The collider gives a click's raycast something to hit on the stage.
					stage.gameObject.AddComponent<BoxCollider>();
					Set(stage, "mModelUnlocked", Obj("Unlocked" + i, stage.gameObject));
					Set(stage, "mModelLocked", Obj("Locked" + i, stage.gameObject));
					Set(stage, "mVictoryParticle", Add<ParticleSystem>("Victory" + i));
					Set(stage, "mUnlockedAudio", Audio("UnlockedAudio" + i));
					// Each stage loads its section's map scene by the name
					// Startup.Boot.CampaignSceneName gives.
					Set(stage, "mLoadSceneActionHolder", Wired<LoadSceneActionHolder>("Load" + i, load => Set(load, "mSceneName", Startup.Boot.CampaignSceneName(i))));
					Set(stage, "mCameraZoomAction", Wired<MoveGameObjectToTransformAction>("ZoomAction" + i, move =>
					{
						move.objectToMove = camera.gameObject;
						move.targetTransform = zoom.transform;
					}));
				}));
			}
			return Wired<CampaignSelectScene>("CampaignSelect", scene =>
			{
				Set(scene, "mCampaignStages", stages);
				Set(scene, "mCamera", camera);
				Set(scene, "mAudioAction", Audio("Click"));
				Set(scene, "mMusicAudioAction", Audio("CampaignMusic"));
				// A mask of -1 has every layer bit set, so the raycast isn't limited to any layer.
				Set(scene, "mLevelProbeLayerMask", (LayerMask)(-1));
				Set(scene, "mHomeButton", Add<UnityEngine.UI.Button>("Home"));
			});
		}

		// The map of world 1: a camera above three level probes and a comic probe on a row, scrolled between x 0 and 8.
		LevelSelectScene BuildLevelSelect()
		{
			Camera camera = Add<Camera>("MapCamera");
			camera.transform.position = new Vector3(0, 5, -10);
			ScrollCamera scroll = Wired<ScrollCamera>("Scroll", s =>
			{
				Set(s, "mCamera", camera);
				Set(s, "mLeftBounds", Obj("Left").transform);
				Set(s, "mRightBounds", Obj("Right").transform);
				// The left bound is the camera's start and the right bound is 8 to its right, so
				// scrolling keeps camera x between 0 and 8.
				Part("Left").transform.position = camera.transform.position;
				Part("Right").transform.position = camera.transform.position + new Vector3(8, 0, 0);
			});
			Wired<ScrollCameraUIInputHandler>("MapInput", input => Set(input, "mCameraController", scroll));
			List<LevelSelectProbe> probes = new List<LevelSelectProbe>();
			for (int i = 1; i <= 3; i++)
			{
				probes.Add(Wired<LevelSelectProbe>("Probe" + i, probe =>
				{
					// Probes stand at x 0, 4 and 8, with the comic probe between the last two at x
					// 6; i is read at once inside Wired, as in the world select.
					probe.transform.position = new Vector3(i * 4 - 4, 0, 0);
					probe.gameObject.AddComponent<BoxCollider>();
					Set(probe, "mLoadLevelAction", Wired<LoadLevelAction>("LoadLevel" + i, load => { Set(load, "mSectionToLoad", 1); Set(load, "mLevelToLoad", i); }));
					Set(probe, "mModelUnlocked", Add<MeshRenderer>("ProbeUnlocked" + i, probe.gameObject).gameObject);
					Set(probe, "mModelLocked", Obj("ProbeLocked" + i, probe.gameObject));
				}));
			}
			Wired<ComicProbe>("Comic", comic =>
			{
				comic.transform.position = new Vector3(6, 0, 0);
				comic.gameObject.AddComponent<BoxCollider>();
				MenuTutorialEntry panel = Wired<MenuTutorialEntry>("Panel", entry =>
				{
					entry.audioClipActionHolder = Audio("ComicVoice");
					entry.textToDisplay = "Once upon a time";
					entry.specifiedLength = 1;
				});
				// The comic list is built before the player so that Part can find it while the
				// player is wired.
				Add<MenuTutorialList>("ComicList").TutorialList.Add(panel);
				Set(comic, "mComic", Wired<MenuTutorial>("ComicPlayer", player =>
				{
					Set(player, "mTextBG", Add<UnityEngine.UI.Image>("ComicBG"));
					Set(player, "mText", Add<UnityEngine.UI.Text>("ComicText"));
					Set(player, "mTutorialList", Part<MenuTutorialList>("ComicList"));
				}));
			});
			GameObject beam;
			// The beam is made inside the scope Engine.BuildingPrefabs opens, which the using
			// block closes, and is handed over as mTeleportBeamPrefab.
			using (Engine.BuildingPrefabs())
			{
				beam = new GameObject("Beam");
			}
			return Wired<LevelSelectScene>("LevelSelect", scene =>
			{
				Set(scene, "mLevelSelectProbes", probes);
				Set(scene, "mPlayerObject", Obj("Player"));
				Set(scene, "mCamera", camera);
				Set(scene, "mScrollCamera", scroll);
				Set(scene, "mDummyCameraPosition", Obj("CameraTarget").transform);
				Set(scene, "mTeleportBeamPrefab", beam);
				Set(scene, "mAudioAction", Audio("Teleport"));
				Set(scene, "mCameraMoveAction", Wired<MoveGameObjectToTransformAction>("MoveCamera", move => move.objectToMove = camera.gameObject));
				Set(scene, "mLevelProbeLayerMask", (LayerMask)(-1));
				Set(scene, "mMusicAudioAction", Audio("MapMusic"));
				Set(scene, "mMenuButton", Add<UnityEngine.UI.Button>("Menu"));
			});
		}

		// Pointer events on the map's input handler as the event system sends them: a tap, or a drag (moved) that ends in a click.
		void Touch(string objectName, float dragX = 0)
		{
			// The pointer data carries no position, so the mouse position set here, where the map
			// camera sees the object, is all that places the touch.
			Input.SetMousePosition(Part<Camera>("MapCamera").WorldToScreenPoint(Part(objectName).transform.position));
			ScrollCameraUIInputHandler input = Part<ScrollCameraUIInputHandler>("MapInput");
			UnityEngine.EventSystems.PointerEventData data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
			input.OnPointerDown(data);
			// For a drag, begin and move come on separate frames, with the mouse shifted dragX
			// pixels between them.
			if (dragX != 0)
			{
				input.OnBeginDrag(data);
				Engine.Step();
				Input.SetMousePosition(Input.mousePosition + new Vector3(dragX, 0, 0));
				input.OnDrag(data);
				Engine.Step();
			}
			// Up, click and end-drag follow for a plain tap too; in the level map test a drag of
			// -20 moves the camera to x 8 without loading Probe2, while the plain touch after it
			// does load it.
			input.OnPointerUp(data);
			input.OnPointerClick(data);
			input.OnEndDrag(data);
			Engine.Step();
		}

		// Every level scene holds the game's UI canvas, where ARManager puts its info image when the level has loaded.
		void BuildLevelScenes()
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (scene.name.StartsWith("Level_"))
				{
					// Each level load makes a new UI object that replaces the previous one in
					// mParts, so Part("UI") is always the newest canvas.
					Obj("UI").tag = "CompubotUI";
				}
			};
		}

		// A button's action: built in the open scene, then run.
		void Run<T>(Action<T> wire = null) where T : BaseActionHolder
		{
			// The object is named after T, so Part finds it again by type name; running T twice
			// replaces the entry.
			Wired<T>(typeof(T).Name, wire).ExecuteAction();
		}

		void RunLoadLevel(int section, int level)
		{
			Run<LoadLevelAction>(load => { Set(load, "mSectionToLoad", section); Set(load, "mLevelToLoad", level); });
			// Six frames let both the background and the level overlay load; single scene loads in
			// these tests get three.
			Engine.Step(6);
		}

		// The open level (the overlay) and its background, as "background/level".
		static string Loaded { get { return Active + "/" + Managers.Scene.CurrentSceneName; } }

		// Level scenes with their controller, default camera, start sound and level number text.
		void BuildLevelControllers()
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (scene.name.StartsWith("Level_"))
				{
					// Built inside the load callback, so LevelScene's fields are wired before its
					// Awake in the new scene.
					Wired<LevelScene>("Level", level =>
					{
						Set(level, "mDefaultStartingCamera", Add<Camera>("DefaultCamera"));
						Set(level, "mLevelStartingSound", Audio("LevelStart"));
					});
					Wired<DisplayCurrentLevel>("LevelNumber", display => Set(display, "mText", Add<UnityEngine.UI.Text>("LevelNumberText")));
				}
			};
		}

		// A mouse click at the point on screen where the camera sees the object.
		void Click(string cameraName, string objectName)
		{
			Input.SetMousePosition(Part<Camera>(cameraName).WorldToScreenPoint(Part(objectName).transform.position));
			// The button is held for one frame and released on the next, so per-frame press and
			// release checks each see one change.
			Input.SetMouseButton(0, true);
			Engine.Step();
			Input.SetMouseButton(0, false);
			Engine.Step();
		}

		/// <summary>
		/// activeSelf reads the object's own flag, not whether a parent hides it.
		/// </summary>
		bool Shown(string name) { return Part(name).activeSelf; }
		#endregion

		[Fact]
		public void SceneManagerLoadsSingleThenOverlayInOrder()
		{
			TestGame.Boot();
			List<string> order = new List<string>();
			TestGame.OnSceneLoaded("Playground", () =>
			{
				order.Add("awake " + Managers.Scene.CurrentSceneName);
				Add<PlaygroundScene>("Playground");
				Add<RunActionOnStartActionHolder>("OnStart").actionToRun = Url("start");
			});
			TestGame.OnSceneLoaded("Creation", () => Add<RobotCreationScene>("Creation"));
			SceneViewController loaded = null;
			// The count in the callback shows that the Playground's start action had already
			// opened its URL when the load completed.
			Managers.Scene.LoadScene("Playground", Then(c => { order.Add("complete " + Engine.OpenedUrls.Count); loaded = c; }));
			Engine.Step(3);
			Assert.Equal(new[] { "awake Playground", "complete 1" }, order);
			Assert.IsType<PlaygroundScene>(loaded);
			Assert.Equal("Playground", Active);

			// Loaded as an overlay, Creation becomes the current scene while Playground's
			// controller stays loaded.
			Managers.Scene.LoadScene("Creation", Then(c => loaded = c), new SceneConfig() { IsOverlay = true });
			Engine.Step(3);
			Assert.IsType<RobotCreationScene>(loaded);
			Assert.Equal("Creation", Managers.Scene.CurrentSceneName);
			Assert.True(UnityEngine.Object.FindObjectOfType<PlaygroundScene>() != null);

			// A plain load of MainMenu removes both earlier scenes.
			Managers.Scene.LoadScene("MainMenu");
			Engine.Step(3);
			Assert.True(UnityEngine.Object.FindObjectOfType<RobotCreationScene>() == null && UnityEngine.Object.FindObjectOfType<PlaygroundScene>() == null);
			Assert.Equal("MainMenu/MainMenu", Loaded);
			NoErrors();
		}

		[Fact]
		public void MainMenuStartsShowsRobotsAndSwitchesViews()
		{
			TestGame.Boot();
			MainMenuScene menu = null;
			TestGame.OnSceneLoaded("MainMenu", () => menu = BuildMainMenu());
			Managers.Scene.LoadScene(Scenes.Names.MainMenu.ToString());
			Engine.RunSeconds(5);
			Assert.True(Playing(Part<PlayAudioClipActionHolder>("MenuMusic")));
			Assert.True(Shown("mMainButtons"));
			Assert.True(Shown("mRoboMouse"));
			Assert.False(Shown("Robot"));

			// Showing the robot stores 0 under UsingRoboMouse, and showing RoboMouse stores 1.
			menu.ShowRobot(true);
			Engine.RunSeconds(1.5f);
			Assert.Equal(0, PlayerPrefs.GetInt("UsingRoboMouse"));
			Assert.True(Shown("Robot"));
			Assert.False(Shown("mRoboMouse"));
			menu.ShowRoboMouse(true);
			Engine.RunSeconds(1.5f);
			Assert.Equal(1, PlayerPrefs.GetInt("UsingRoboMouse"));
			Assert.True(Shown("mRoboMouse"));

			// The first switch to creation runs the tutorial to its final action and sets
			// CreationTutorial to 1.
			menu.SwitchToCreation();
			Engine.RunSeconds(4);
			Assert.Equal(1, PlayerPrefs.GetInt("CreationTutorial"));
			Assert.Contains("tutorial done", Engine.OpenedUrls);
			Assert.False(Shown("mMainButtons"));

			// The QR view and the camera object swap places; going home reverses this and shows
			// the main buttons again.
			menu.ActivateQRObject();
			Assert.True(Shown("mQRObject"));
			Assert.False(Shown("mCameraObject"));
			menu.SwitchToHome();
			Engine.RunSeconds(2.5f);
			Assert.False(Shown("mQRObject"));
			Assert.True(Shown("mCameraObject"));
			Assert.True(Shown("mMainButtons"));
			NoErrors();
		}

		[Fact]
		public void WorldSelectOpensAnUnlockedStageOnAClickAndIgnoresALockedOne()
		{
			TestGame.Boot();
			TestGame.OnSceneLoaded("CampaignSelect", () => BuildCampaignSelect());
			Managers.Scene.LoadScene(Scenes.Names.CampaignSelect.ToString());
			Engine.RunSeconds(2);
			Assert.True(Playing(Part<PlayAudioClipActionHolder>("CampaignMusic")));
			// On a fresh game, worlds 1 and 2 show unlocked and world 3 locked.
			Assert.True(Shown("Unlocked1") && Shown("Unlocked2") && Shown("Locked3"));

			// Clicking the locked stage leaves both the scene and the camera at its start (0, 0,
			// -10).
			Click("Camera", "Stage3");
			Engine.RunSeconds(5);
			Assert.Equal("CampaignSelect", Active);
			Assert.Equal(new Vector3(0, 0, -10), Part("Camera").transform.position);

			// Clicking stage 1 zooms the camera to Zoom1 within two seconds; three seconds later
			// section 1's map is both active and current, and the world music has stopped.
			Click("Camera", "Stage1");
			Engine.RunSeconds(2);
			Assert.Equal(Part("Zoom1").transform.position, Part("Camera").transform.position);
			Engine.RunSeconds(3);
			Assert.Equal("LevelSelectScreenSection1", Active);
			Assert.Equal("LevelSelectScreenSection1", Managers.Scene.CurrentSceneName);
			Assert.False(Playing(Part<PlayAudioClipActionHolder>("CampaignMusic")));
			NoErrors();
		}

		[Fact]
		public void LevelMapScrollsOnADragAndLoadsTheLevelOfATappedProbe()
		{
			TestGame.Boot();
			// One unlock makes level 1-2 the newest open level before the map loads.
			Managers.LevelManager.UnlockNextLevel();
			BuildLevelScenes();
			TestGame.OnSceneLoaded("LevelSelectScreenSection1", () => BuildLevelSelect());
			Managers.Scene.LoadScene(Startup.Boot.CampaignSceneName(1));
			Engine.RunSeconds(2);
			Assert.Equal(1, Managers.LevelManager.CurrentSection);
			Assert.True(Shown("ProbeUnlocked2") && Shown("ProbeLocked3"));
			// The map camera starts at x 4 over Probe2, the newest open level, and LevelSelect's
			// first child stands under that probe at (4, -1.1, 0).
			Assert.Equal(4, Part("MapCamera").transform.position.x, 3);
			Assert.Equal(new Vector3(4, -1.1f, 0), Part("LevelSelect").transform.GetChild(0).position);

			// A drag of -20 pixels scrolls the camera to its right bound, x 8, and doesn't count
			// as a tap on Probe2.
			Touch("Probe2", -20);
			Engine.RunSeconds(1);
			Assert.Equal(8, Part("MapCamera").transform.position.x, 3);

			Touch("Probe2");
			Engine.RunSeconds(4);
			// A tap then loads level 1-2 over section 1's background and stops the map music.
			Assert.Equal(Startup.Boot.BackgroundSceneName(1), Active);
			Assert.Equal(Startup.Boot.LevelName(1, 2), Managers.Scene.CurrentSceneName);
			Assert.False(Playing(Part<PlayAudioClipActionHolder>("MapMusic")));
			NoErrors();
		}

		[Fact]
		public void LevelMapIgnoresALockedProbeAndPlaysAComicProbe()
		{
			TestGame.Boot();
			TestGame.OnSceneLoaded("LevelSelectScreenSection1", () => BuildLevelSelect());
			Managers.Scene.LoadScene(Startup.Boot.CampaignSceneName(1));
			Engine.RunSeconds(2);
			// Probe3 is locked, so the touch leaves the map open.
			Touch("Probe3");
			Engine.RunSeconds(4);
			Assert.Equal("LevelSelectScreenSection1", Active);

			// Touching the comic probe shows its panel text at once and stops map scrolling.
			Touch("Comic");
			Engine.Step();
			Assert.Equal("Once upon a time", Part<UnityEngine.UI.Text>("ComicText").text);
			Assert.True(Shown("ComicBG"));
			Assert.False(Part<ScrollCamera>("Scroll").enabled);
			// While the comic shows, a touch on Probe1 ends the comic instead of loading a level:
			// scrolling returns and the map stays active.
			Touch("Probe1");
			Engine.RunSeconds(2);
			Assert.Contains("Log: WE DONE", Engine.Logs);
			Assert.True(Part<ScrollCamera>("Scroll").enabled);
			Assert.False(Shown("ComicBG"));
			Assert.Equal("LevelSelectScreenSection1", Active);
			NoErrors();
		}

		[Fact]
		public void ProgressLoadsALevelOverItsBackgroundAndTheNextOneAtASectionsEnd()
		{
			TestGame.Boot();
			BuildLevelScenes();
			// Loading 1-3 puts the info image into the level's UI and records 3 as
			// LastLevelPlayed.
			RunLoadLevel(1, 3);
			Assert.Equal("LevelBackground1/Level_1_3", Loaded);
			Assert.Equal(1, Part("UI").transform.childCount);
			Assert.Equal(3, PlayerPrefs.GetInt("LastLevelPlayed"));

			// Level 1-3 ends section 1. With CreationTutorial unset, the next level action goes to
			// the main menu, sets World1 to 4 and moves the last played place to section 2, level
			// 1.
			Run<LoadNextLevelAction>();
			Engine.Step(3);
			Assert.Equal("MainMenu/MainMenu", Loaded);
			Assert.Equal(4, PlayerPrefs.GetInt("World1"));
			Assert.Equal(2, PlayerPrefs.GetInt("LastSectionPlayed"));
			Assert.Equal(1, PlayerPrefs.GetInt("LastLevelPlayed"));
			NoErrors();
		}

		[Fact]
		public void NextLevelPastASectionsEndGoesToTheMapOrTheWorldSelect()
		{
			TestGame.Boot();
			BuildLevelScenes();
			// With the creation tutorial marked done, the end of a section leads to the next
			// section's map instead of the main menu.
			PlayerPrefs.SetInt("CreationTutorial", 1);
			RunLoadLevel(1, 3);
			Run<LoadNextLevelAction>();
			Engine.Step(3);
			Assert.Equal("LevelSelectScreenSection2/LevelSelectScreenSection2", Loaded);
			// After 2-3 the world select opens and SavedSection becomes 3. After 4-2 the next
			// level is 4-3, a level load given six frames, and after 4-3 the world select opens
			// with SavedSection 4.
			RunLoadLevel(2, 3);
			Run<LoadNextLevelAction>();
			Engine.Step(3);
			Assert.Equal("CampaignSelect/CampaignSelect", Loaded);
			Assert.Equal(3, PlayerPrefs.GetInt("SavedSection"));
			RunLoadLevel(4, 2);
			Run<LoadNextLevelAction>();
			Engine.Step(6);
			Assert.Equal("LevelBackground4/Level_4_3", Loaded);
			Run<LoadNextLevelAction>();
			Engine.Step(3);
			Assert.Equal("CampaignSelect/CampaignSelect", Loaded);
			Assert.Equal(4, PlayerPrefs.GetInt("SavedSection"));
			NoErrors();
		}

		[Fact]
		public void LastPlayedReloadAndCampaignLoadsAndAMissingLevelRefused()
		{
			TestGame.Boot();
			BuildLevelScenes();
			// On a fresh game, the last level action opens level 2-1.
			Run<LoadLastLevelAction>();
			Engine.Step(6);
			Assert.Equal("LevelBackground2/Level_2_1", Loaded);
			RunLoadLevel(1, 2);
			// Reloading 1-2 loads the same scene again, so its loading log appears twice.
			Run<ReloadLevelAction>();
			Engine.Step(6);
			Assert.Equal("LevelBackground1/Level_1_2", Loaded);
			Assert.Equal(2, Engine.Logs.FindAll(log => log.StartsWith("Log: Loading scene: Level_1_2")).Count);
			Run<ReturnToCampaignSectionAction>();
			Engine.Step(3);
			Assert.Equal("LevelSelectScreenSection1/LevelSelectScreenSection1", Loaded);
			// The last played level is still 1-2 after going back to the map.
			Run<LoadLastPlayedLevelAction>();
			Engine.Step(6);
			Assert.Equal("LevelBackground1/Level_1_2", Loaded);

			// Section 5 is refused: the open level and LastSectionPlayed stay as they were, and
			// nothing throws.
			RunLoadLevel(5, 1);
			Assert.Equal("LevelBackground1/Level_1_2", Loaded);
			Assert.Equal(1, PlayerPrefs.GetInt("LastSectionPlayed"));
			// After that refusal, returning to the campaign section only logs an error and leaves
			// level 1-2 open.
			Run<ReturnToCampaignSectionAction>();
			Engine.Step(3);
			Assert.Equal("LevelBackground1/Level_1_2", Loaded);
			Assert.Empty(Engine.Exceptions);
			Assert.Contains("Error: Could not load Campaign Section Screen", Engine.Logs);
		}

		[Fact]
		public void UnlockingRulesKeysAndTheEndOfTheGame()
		{
			TestGame.Boot();
			LevelManager levels = Managers.LevelManager;
			// A fresh game opens only the first levels of sections 1 and 2 among those checked;
			// (0, 1) is not open either.
			Assert.True(levels.IsLevelUnlocked(1, 1) && levels.IsLevelUnlocked(2, 1));
			Assert.False(levels.IsLevelUnlocked(1, 2) || levels.IsLevelUnlocked(3, 1) || levels.IsLevelUnlocked(0, 1));
			// One unlock opens 1-2 and raises World1 to 2.
			levels.UnlockNextLevel();
			Assert.True(levels.IsLevelUnlocked(1, 2));
			Assert.Equal(2, PlayerPrefs.GetInt("World1"));

			// The L key opens everything through section 4 with World3 at 99; the D key then
			// deletes the saved progress keys.
			Input.TapKey(KeyCode.L);
			Engine.Step();
			Assert.Equal(4, PlayerPrefs.GetInt("SavedSection"));
			Assert.Equal(99, PlayerPrefs.GetInt("World3"));
			Assert.True(levels.IsLevelUnlocked(4, 3));
			Input.TapKey(KeyCode.D);
			Engine.Step();
			Assert.False(PlayerPrefs.HasKey("SavedSection") || PlayerPrefs.HasKey("World1"));
			// After the delete, UnlockEverythingAction sets World4 to 99 again.
			Run<UnlockEverythingAction>();
			Assert.Equal(99, PlayerPrefs.GetInt("World4"));

			BuildLevelScenes();
			RunLoadLevel(4, 3);
			// Past 4-3 there is no next level, so only a warning is logged, and the last played
			// level action goes to the world select.
			levels.UnlockNextLevel();
			Assert.Contains("Warning: Cannot unlock next level.", Engine.Logs);
			Run<LoadLastPlayedLevelAction>();
			Engine.Step(3);
			Assert.Equal("CampaignSelect/CampaignSelect", Loaded);
			NoErrors();
		}

		[Fact]
		public void LevelSceneShowsTheLevelNameAndPlaysItsStartSound()
		{
			TestGame.Boot();
			BuildLevelScenes();
			BuildLevelControllers();
			RunLoadLevel(2, 3);
			// The level manager keeps the real scene name, and the HUD shows it above the world
			// and level numbers.
			Assert.Equal("Level_2_3", Managers.LevelManager.mRealLevelName);
			Assert.False(Shown("DefaultCamera"));
			Assert.Equal("Level_2_3\n \n World 2 - 3", Managers.HUD.LevelDisplayText.text);
			Assert.Equal("World 2 - 3", Part<UnityEngine.UI.Text>("LevelNumberText").text);
			// The start sound waits about a second after the load before it plays.
			Assert.False(Playing(Part<PlayAudioClipActionHolder>("LevelStart")));
			Engine.RunSeconds(1.1f);
			Assert.True(Playing(Part<PlayAudioClipActionHolder>("LevelStart")));
			NoErrors();
		}

		[Fact]
		public void FinalLevelSceneGivesTheGameMasterItsEndAction()
		{
			TestGame.Boot();
			BuildLevelScenes();
			CompubotGameMaster master = null;
			TestGame.OnSceneLoaded("Level_4_3", () =>
			{
				// The game master is wired first with its own end action; after the load its end
				// action is the final level scene's.
				master = Wired<CompubotGameMaster>("GameMaster", gameMaster =>
				{
					// One 2 by 2 sprite serves as both the start and the stop sprite.
					Sprite sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
					Set(gameMaster, "mLevelGrid", Wired<LevelGrid>("Grid"));
					Set(gameMaster, "mLevelSettings", Wired<LevelSettings>("Settings"));
					Set(gameMaster, "mTutorialManager", Wired<TutorialManager>("Tutorials", tutorials =>
					{
						Set(tutorials, "mArrow", Add<UnityEngine.UI.Image>("Arrow"));
						Set(tutorials, "mTextField", Add<UnityEngine.UI.Text>("TutorialText"));
						Set(tutorials, "mTextBG", Add<UnityEngine.UI.Image>("TutorialBG"));
					}));
					Set(gameMaster, "mControlCommands", Wired<ControlCommand>("Control", control =>
					{
						control.gameObject.AddComponent<UnityEngine.UI.Image>();
						Set(control, "mStartSprite", sprite);
						Set(control, "mStopSprite", sprite);
						Set(control, "mMemoryPanelBlocker", Add<UnityEngine.UI.Image>("MemoryBlocker"));
						Set(control, "mInstructionPanelBlocker", Add<UnityEngine.UI.Image>("InstructionBlocker"));
					}));
					gameMaster.mEndAction = Url("next level");
				});
				Wired<FinalLevelScene>("FinalLevel", final => Set(final, "mEndAction", Url("credits")));
			});
			RunLoadLevel(4, 3);
			Assert.Equal("credits", ((OpenURLAction)master.mEndAction).URLtoVisit);
			NoErrors();
		}

		[Fact]
		public void ActionHoldersDelayCycleSequenceWalkAndMove()
		{
			TestGame.Boot();
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			// A one-second delay: not run after 0.5 s, but run by 1.1 s.
			Wired<DelayActionHolder>("Delay", delay => { delay.actionToRun = Url("delayed"); delay.delayTime = 1; }).ExecuteAction();
			Engine.RunSeconds(0.5f);
			Assert.DoesNotContain("delayed", Engine.OpenedUrls);
			Engine.RunSeconds(0.6f);
			Assert.Contains("delayed", Engine.OpenedUrls);

			Engine.OpenedUrls.Clear();
			// Without loop, the cycle runs a and then keeps repeating its last action, b; once
			// loop is set, the next call still runs b and the one after wraps to a.
			MultiRunActionHolder cycle = Wired<MultiRunActionHolder>("Cycle", multi => multi.actionsToRun = new BaseActionHolder[] { Url("a"), Url("b") });
			cycle.ExecuteAction();
			cycle.ExecuteAction();
			cycle.ExecuteAction();
			cycle.loop = true;
			cycle.ExecuteAction();
			cycle.ExecuteAction();
			Assert.Equal(new[] { "a", "b", "b", "b", "a" }, Engine.OpenedUrls);

			Engine.OpenedUrls.Clear();
			MultiRunCoroutineActionHolder inner = Wired<MultiRunCoroutineActionHolder>("Inner", multi => multi.ActionsToRun = new BaseActionHolder[] { Url("2") });
			// A nested coroutine sequence runs 1, the inner 2, then 3 and its done callback, all
			// by the next frame.
			Wired<MultiRunCoroutineActionHolder>("Outer", multi => multi.ActionsToRun = new BaseActionHolder[] { Url("1"), inner, Url("3") }).ExecuteAction(() => Engine.OpenedUrls.Add("done"));
			Engine.Step();
			Assert.Equal(new[] { "1", "2", "3", "done" }, Engine.OpenedUrls);

			Run<KeepScreenAwakeAction>();
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
			// A looping sequence of plain actions runs once a frame; on a thread of its own, so a loop that never yields fails instead of hanging.
			MultiRunCoroutineActionHolder looping = Wired<MultiRunCoroutineActionHolder>("Looping", multi => { multi.ActionsToRun = new BaseActionHolder[] { Part<KeepScreenAwakeAction>("KeepScreenAwakeAction") }; multi.Loop = true; });
			// IsBackground lets the process exit even if the thread never ends, and Join(5000)
			// fails the test after five seconds.
			System.Threading.Thread run = new System.Threading.Thread(looping.ExecuteAction) { IsBackground = true };
			run.Start();
			Assert.True(run.Join(5000));
			// The timeout is reset and one frame is stepped; finding NeverSleep again shows that
			// the looping sequence ran once more on that frame.
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			Engine.Step();
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
			// The start action runs on the next Step after its object turns active.
			Wired<RunActionOnStartActionHolder>("OnStart", onStart => onStart.actionToRun = Url("started"));
			Engine.Step();
			Assert.Contains("started", Engine.OpenedUrls);

			NavMeshAgent agent = Add<NavMeshAgent>("Agent");
			// The agent is disabled, yet the walk moves it: 3.5 of the 7 units after one second,
			// and at the goal with its end action run after 2.2.
			agent.enabled = false;
			GameObject goal = Obj("Goal");
			goal.transform.position = new Vector3(7, 0, 0);
			Wired<MoveNavAgentToPositionAction>("Walk", walk => { walk.agentToMove = agent; walk.target = goal; walk.endAction = Url("arrived"); }).ExecuteAction();
			Engine.RunSeconds(1);
			Assert.Equal(3.5f, agent.transform.position.x, 1);
			Assert.DoesNotContain("arrived", Engine.OpenedUrls);
			Engine.RunSeconds(1.2f);
			Assert.Equal(goal.transform.position, agent.transform.position);
			Assert.Contains("arrived", Engine.OpenedUrls);

			// With no objectToMove given, the action moves its own object, Move, from the origin
			// to the goal over time 2, halfway (x 3.5) after one second.
			Wired<MoveGameObjectToTransformAction>("Move", move => { move.targetTransform = goal.transform; move.time = 2; }).ExecuteAction();
			Engine.RunSeconds(1);
			Assert.Equal(3.5f, Part("Move").transform.position.x, 1);
			Engine.RunSeconds(1.1f);
			Assert.Equal(goal.transform.position, Part("Move").transform.position);
			NoErrors();
		}

		[Fact]
		public void OtherScenesLoadWithTheirControllersAndTheFirstComicMovesOn()
		{
			TestGame.Boot();
			SceneViewController loaded = null;
			// Each controller type gets a scene of its own name that holds just that controller,
			// and the load callback must hand back that type.
			foreach (Type controller in new[] { typeof(SplashScreenScene), typeof(PlaygroundScene), typeof(QRScanScene), typeof(RobotCreationScene) })
			{
				TestGame.OnSceneLoaded(controller.Name, () => Obj(controller.Name).AddComponent(controller));
				Managers.Scene.LoadScene(controller.Name, Then(c => loaded = c));
				Engine.Step(3);
				Assert.IsType(controller, loaded);
			}

			// Both comic scenes share one builder, and only FirstComic skips the comic.
			foreach (string comic in new[] { "FirstComic", "FirstComicShown" })
			{
				TestGame.OnSceneLoaded(comic, () => Wired<FirstComicScene>(comic, scene =>
				{
					Set(scene, "mEndAction", Wired<LoadSceneActionHolder>("ToMenu", load => Set(load, "mSceneName", "MainMenu")));
					Set(scene, "mAlterateEndAction", Wired<LoadSceneActionHolder>("ToWorlds", load => Set(load, "mSceneName", "CampaignSelect")));
					Set(scene, "mSkipComic", comic == "FirstComic");
				}));
			}
			// The skipping comic runs its end action to the main menu. The other stays open until
			// FirstComicAction, with CreationTutorial at 1, takes its alternate end action to the
			// world select.
			Managers.Scene.LoadScene("FirstComic");
			Engine.Step(4);
			Assert.Equal("MainMenu/MainMenu", Loaded);
			Managers.Scene.LoadScene("FirstComicShown");
			Engine.Step(4);
			Assert.Equal("FirstComicShown/FirstComicShown", Loaded);
			PlayerPrefs.SetInt("CreationTutorial", 1);
			Run<FirstComicAction>(action => Set(action, "mFirstComicScene", Part<FirstComicScene>("FirstComicShown")));
			Engine.Step(4);
			Assert.Equal("CampaignSelect/CampaignSelect", Loaded);

			// Each round of three draws returns each item once, so sorting every round gives 1, 2,
			// 3.
			ShuffledRandomizer<int> shuffled = new ShuffledRandomizer<int>(new List<int> { 1, 2, 3 });
			for (int round = 0; round < 2; round++)
			{
				List<int> drawn = new List<int> { shuffled.GetNextItem(), shuffled.GetNextItem(), shuffled.GetNextItem() };
				drawn.Sort();
				Assert.Equal(new[] { 1, 2, 3 }, drawn);
			}
			NoErrors();
		}

		[Fact]
		public void RawSceneLoadersLoadByNameAndRefuseMissingNames()
		{
			TestGame.Boot();
			int playgrounds = 0;
			TestGame.OnSceneLoaded("Playground", () => playgrounds++);
			Run<LoadSceneAction>(load => load.TargetSceneName = "Playground");
			Engine.Step();
			Assert.Equal("Playground", Active);
			// Loaded additively, Creation makes two open scenes; reloading the current scene runs
			// the Playground builder a second time and leaves one scene.
			Run<LoadSceneAction>(load => { load.TargetSceneName = "Creation"; load.isAdditive = true; load.isAsync = true; });
			Engine.Step();
			Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.sceneCount);
			Run<ReloadCurrentSceneAction>(reload => reload.asyncronous = true);
			Engine.Step();
			Assert.Equal(2, playgrounds);
			Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.sceneCount);

			// A touch down and then up on the button loads its target scene.
			SceneButton button = Wired<SceneButton>("Button", b => b.TargetSceneName = "MainMenu");
			button.HandleTouchDown(new TouchData(0, Vector3.zero));
			button.HandleTouchUp(new TouchData(0, Vector3.zero));
			Engine.Step();
			Assert.Equal("MainMenu", Active);

			// A missing target name is logged once by the action and once by the nameless button,
			// both as the same text with a doubled "Error:" prefix.
			Run<LoadSceneAction>();
			Wired<SceneButton>("Unnamed").HandleTouchHit(new TouchData(0, Vector3.zero));
			Assert.Equal(2, Engine.Logs.FindAll(log => log == "Error: Error: Missing target scene name.").Count);
			// With the build list holding only MainMenu, Playground is refused and MainMenu stays
			// active; the list is cleared in finally even if the load throws.
			Engine.BuildScenes.Add("MainMenu");
			try
			{
				Run<LoadSceneAction>(load => load.TargetSceneName = "Playground");
				Engine.Step();
			}
			finally
			{
				Engine.BuildScenes.Clear();
			}
			Assert.Contains("Error: Error: Target scene name does not exist: Playground", Engine.Logs);
			Assert.Equal("MainMenu", Active);
		}

		[Fact]
		public void MainMenuTutorialStartPromptAndOtherData()
		{
			TestGame.Boot();
			TestGame.OnSceneLoaded("MainMenu", () => BuildMainMenu());
			// Data "Tutorial" on a first visit starts creation and runs its tutorial, hiding the
			// main buttons.
			Managers.Scene.LoadScene("MainMenu", null, new SceneConfig() { Data = "Tutorial" });
			Engine.RunSeconds(10);
			Assert.Contains("creation", Engine.OpenedUrls);
			Assert.Contains("tutorial done", Engine.OpenedUrls);
			Assert.Equal(1, PlayerPrefs.GetInt("CreationTutorial"));
			Assert.False(Shown("mMainButtons"));

			Engine.OpenedUrls.Clear();
			// The same data once the tutorial is done leaves the home view as it is, and any other
			// string only logs a warning.
			Managers.Scene.LoadScene("MainMenu", null, new SceneConfig() { Data = "Tutorial" });
			Engine.RunSeconds(5);
			Assert.True(Shown("mMainButtons"));
			Assert.DoesNotContain("creation", Engine.OpenedUrls);
			Managers.Scene.LoadScene("MainMenu", null, new SceneConfig() { Data = "Other" });
			Engine.RunSeconds(5);
			Assert.Contains("Warning: String data sent was not tutorial", Engine.Logs);
			Assert.True(Shown("mMainButtons"));

			// With the key deleted, SwitchToCreation(true) shows the prompt, plays its audio and
			// logs an analytics event instead of running the creation action.
			PlayerPrefs.DeleteKey("CreationTutorial");
			Part<MainMenuScene>("MainMenu").SwitchToCreation(true);
			Assert.True(Shown("mCreationPrompt"));
			Assert.True(Playing(Part<PlayAudioClipActionHolder>("Prompt")));
			Assert.Contains("Log: Analytics event: CompubotPlus / Creation_Prompt_Shown /  / -1", Engine.Logs);
			Assert.DoesNotContain("creation", Engine.OpenedUrls);
			NoErrors();
		}

		[Fact]
		public void ALevelSceneOpenedDirectlyReloadsItselfOverItsBackground()
		{
			TestGame.Boot();
			BuildLevelScenes();
			BuildLevelControllers();
			// Opened directly, a level reloads itself over its world's background and counts as a
			// loaded level.
			Managers.Scene.LoadScene("Level_3_2");
			Engine.Step(10);
			Assert.Equal("LevelBackground3/Level_3_2", Loaded);
			Assert.True(Managers.LevelManager.LoadedALevel);
			Assert.Equal("Level_3_2\n \n World 3 - 2", Managers.HUD.LevelDisplayText.text);
			Assert.Equal(1, Part("UI").transform.childCount);
			NoErrors();

			// A level that is not in the levels asset yet, named by a button that could not load it: the first world's background.
			TestGame.Boot();
			BuildLevelScenes();
			BuildLevelControllers();
			RunLoadLevel(1, 9);
			Managers.Scene.LoadScene("Level_1_9");
			Engine.Step(10);
			Assert.Equal("LevelBackground1/Level_1_9", Loaded);
			NoErrors();
			// Reloading it through ReloadLevelAction logs an error about its environment settings.
			Run<ReloadLevelAction>();
			Assert.Contains("Error: Environment settings is not set, cannot load level", Engine.Logs);
		}

		[Fact]
		public void WorldSelectRevealsANewlyUnlockedWorldOnlyOnItsFirstLevel()
		{
			TestGame.Boot();
			TestGame.OnSceneLoaded("CampaignSelect", () => BuildCampaignSelect());
			Managers.Scene.LoadScene("CampaignSelect");
			Engine.Step(3);
			// On the first view, world 2 starts locked and is revealed after a second with its
			// victory particle and sound.
			Assert.True(Shown("Locked2") && !Shown("Unlocked2"));
			Engine.RunSeconds(1);
			Assert.True(Shown("Unlocked2") && !Shown("Locked2"));
			Assert.True(Part<ParticleSystem>("Victory2").isPlaying);
			Assert.True(Playing(Part<PlayAudioClipActionHolder>("UnlockedAudio2")));

			// After UnlockEverything, world 4 shows unlocked at once and plays no victory
			// particle.
			Managers.LevelManager.UnlockEverything();
			Managers.Scene.LoadScene("CampaignSelect");
			Engine.Step(3);
			Assert.True(Shown("Unlocked2") && Shown("Unlocked4"));
			Engine.RunSeconds(1.5f);
			Assert.False(Part<ParticleSystem>("Victory4").isPlaying);
			NoErrors();
		}
	}
}

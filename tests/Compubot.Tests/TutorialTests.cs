/*
 * Tests the narrated menu tutorial and the in-level tutorial manager, each built in code when its
 * scene loads. BuildMenuTutorial assembles an inactive root with a text box, a picture, an extra
 * action, two MenuTutorialEntry objects with placeholder voices and a final LoadSceneAction, sets
 * their fields and then activates it. StartComic boots the game and builds it on loading
 * FirstComic. LoadTutorialLevel loads a TestLevel and adds a TutorialManager with its prefab,
 * arrow and text box in the addObjects callback, then runs the test's own callback. The tests
 * advance game time through Engine and check texts, visibility, playing clips, logs, opened URLs
 * and the active scene.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Commands;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Set = Startup.Boot;

namespace Compubot.Tests
{
	public class TutorialTests
	{
		#region Menu tutorial
		// The scene's narrated tutorial: a text box, two entries (a 2 s voice with an image and an extra action,
		// then a 1 s voice held 3 s) and a final action that opens the main menu.
		class Menu
		{
			public MenuTutorial Tutorial;
			public Text Text;
			public Image Box, Picture;
			/// <summary>
			/// Attached to the first entry; running it adds its URL to Engine.OpenedUrls.
			/// </summary>
			public OpenURLAction Extra;
		}

		/// <summary>
		/// startAutomatically and final go to the list, canSkip to the tutorial and delay to the
		/// first voice. final false leaves mFinalAction null, as the AR test uses it.
		/// </summary>
		static Menu BuildMenuTutorial(bool startAutomatically, bool canSkip, float delay, bool final = true)
		{
			Menu m = new Menu();
			GameObject root = new GameObject("Tutorial");
			// Inactive until every field is set, so the components wake with their wiring in
			// place.
			root.SetActive(false);
			m.Box = Child<Image>(root, "TextBG");
			m.Text = Child<Text>(m.Box.gameObject, "Text");
			m.Picture = Child<Image>(root, "Picture");
			m.Extra = Child<OpenURLAction>(root, "Extra");
			m.Extra.URLtoVisit = "http://compubot.example/help";
			LoadSceneAction finalAction = Child<LoadSceneAction>(root, "Final");
			finalAction.TargetSceneName = Scenes.Names.MainMenu.ToString();
			// The text uses "/n" where the tests expect a line break. Length 0 lets the 2 s clip
			// set the duration: the text is unchanged at 1.8 s and replaced by 2.1 s.
			MenuTutorialEntry first = Entry(root, "Voice1", 2f, "Hello/nthere", 0f);
			Set.Set(first, "optionalImage", m.Picture);
			first.extraActionsList.Add(m.Extra);
			// The delay applies only to the first entry's voice.
			Set.Set(first.audioClipActionHolder, "mDelay", delay);
			MenuTutorialEntry second = Entry(root, "Voice2", 1f, "Second", 3f);
			MenuTutorialList list = Child<MenuTutorialList>(root, "List");
			Set.Set(list, "mTutorialList", new List<MenuTutorialEntry> { first, second });
			Set.Set(list, "mFinalAction", final ? finalAction : null);
			Set.Set(list, "mStartAutomatically", startAutomatically);
			m.Tutorial = root.AddComponent<MenuTutorial>();
			Set.Set(m.Tutorial, "mTextBG", m.Box);
			Set.Set(m.Tutorial, "mText", m.Text);
			Set.Set(m.Tutorial, "mCanSkipTutorial", canSkip);
			root.SetActive(true);
			return m;
		}

		/// <summary>
		/// Each entry sits on a child named after its clip, with a placeholder clip of that name
		/// and length, so Playing can find it by name.
		/// </summary>
		static MenuTutorialEntry Entry(GameObject root, string clip, float clipLength, string text, float length)
		{
			MenuTutorialEntry entry = Child<MenuTutorialEntry>(root, clip);
			PlayAudioClipActionHolder voice = entry.gameObject.AddComponent<PlayAudioClipActionHolder>();
			voice.ClipToPlay = AudioClip.CreatePlaceholder(clip, clipLength);
			entry.audioClipActionHolder = voice;
			entry.textToDisplay = text;
			entry.specifiedLength = length;
			entry.extraActionsList = new List<BaseActionHolder>();
			return entry;
		}

		/// <summary>
		/// Like TestGame.Child, but returns the added component.
		/// </summary>
		static T Child<T>(GameObject parent, string name) where T : Component
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child.AddComponent<T>();
		}

		static bool Playing(string clip)
		{
			// True if any AudioSource on the game's audio object has a clip of that name and is
			// playing it.
			return Managers.AudioSource.GetComponents<AudioSource>().Any(s => s.clip != null && s.clip.name == clip && s.isPlaying);
		}

		/// <summary>
		/// Registers the builder before loading FirstComic, so m is set inside the callback; it
		/// stays null if the scene never loads. Two frames let the scene start.
		/// </summary>
		static Menu StartComic(bool startAutomatically = true, bool canSkip = true, float delay = 0f)
		{
			TestGame.Boot();
			Menu m = null;
			TestGame.OnSceneLoaded("FirstComic", () => m = BuildMenuTutorial(startAutomatically, canSkip, delay));
			SceneManager.LoadScene("FirstComic");
			Engine.Step(2);
			return m;
		}

		/// <summary>
		/// One frame with the left button down and one with it up, for code that polls Input each
		/// frame.
		/// </summary>
		static void Click()
		{
			Input.SetMouseButton(0, true);
			Engine.Step();
			Input.SetMouseButton(0, false);
			Engine.Step();
		}

		[Fact]
		public void MenuTutorialPlaysItsEntriesForTheirLengthsAClickSkipsThenTheFinalActionRuns()
		{
			Menu m = StartComic();

			Assert.True(m.Box.gameObject.activeSelf);
			Assert.Equal("Hello\nthere", m.Text.text);
			Assert.True(Playing("Voice1"));
			Assert.True(m.Picture.gameObject.activeSelf);
			Assert.Equal(new[] { "http://compubot.example/help" }, Engine.OpenedUrls);
			// At 1.8 s the first, 2 s voice is still running; 0.3 s later the second entry shows
			// and the picture is hidden.
			Engine.RunSeconds(1.8f);
			Assert.Equal("Hello\nthere", m.Text.text);
			Engine.RunSeconds(0.3f);
			Assert.Equal("Second", m.Text.text);
			Assert.False(m.Picture.gameObject.activeSelf);
			Assert.True(Playing("Voice2"));
			// 1.5 s into the second entry's 3 s the scene is unchanged. The click skips the rest,
			// stops Voice2, and the final action loads MainMenu within two frames.
			Engine.RunSeconds(1.5f);
			Assert.Equal("FirstComic", SceneManager.GetActiveScene().name);
			Click();
			Assert.False(Playing("Voice2"));
			Engine.Step(2);
			Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void MenuTutorialStopHidesAndHoldsItAndAStartAfterAStopPlaysTheEntriesOnce()
		{
			Menu m = StartComic();
			Engine.RunSeconds(1f);
			// Paused for 3 s the voice stays silent, and resuming plays it again at once.
			m.Tutorial.PauseTutorial(true);
			Engine.RunSeconds(3f);
			Assert.False(Playing("Voice1"));
			m.Tutorial.PauseTutorial(false);
			Assert.True(Playing("Voice1"));
			// Once stopped, the box hides and 3 s later the text has not moved on, so a stopped
			// tutorial does not advance.
			m.Tutorial.StopTutorial();
			Engine.Step();
			Assert.False(m.Box.gameObject.activeSelf);
			Assert.False(Playing("Voice1"));
			Engine.RunSeconds(3f);
			Assert.Equal("Hello\nthere", m.Text.text);

			// A click and a second stop while stopped start nothing.
			Click();
			m.Tutorial.StopTutorial();
			Assert.False(Playing("Voice1"));

			int finished = 0;
			// A start after a stop plays both entries once, 2 + 3 = 5 s: still FirstComic at 4.7
			// s, MainMenu by 5.2 s, and the callback counted one finish.
			m.Tutorial.StartTutorial(() => finished++);
			Engine.RunSeconds(4.7f);
			Assert.Equal("FirstComic", SceneManager.GetActiveScene().name);
			Engine.RunSeconds(0.5f);
			Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
			Assert.Equal(1, finished);
		}

		[Fact]
		public void MenuTutorialStartsWhenAskedWaitsTheVoiceDelayIgnoresClicksWhenUnskippableAndASecondStart()
		{
			// Not started automatically: after 1 s nothing shows and the extra action has not run.
			Menu m = StartComic(startAutomatically: false, canSkip: false, delay: 1f);
			Engine.RunSeconds(1f);
			Assert.False(m.Box.gameObject.activeSelf);
			Assert.Empty(Engine.OpenedUrls);

			// The text shows at once, but the voice waits its 1 s delay: silent at 0.8 s, playing
			// by 1.2 s.
			m.Tutorial.StartTutorial();
			Assert.True(m.Box.gameObject.activeSelf);
			Assert.Equal("Hello\nthere", m.Text.text);
			Engine.RunSeconds(0.8f);
			Assert.False(Playing("Voice1"));
			// With skipping off the click does nothing, and the second StartTutorial neither
			// restarts the entry nor runs the extra action again.
			Click();
			m.Tutorial.StartTutorial();
			Engine.RunSeconds(0.4f);
			Assert.True(Playing("Voice1"));
			Assert.Equal("Hello\nthere", m.Text.text);
			Assert.Single(Engine.OpenedUrls);
		}
		#endregion

		#region Level tutorial
		// The level's tutorial manager, as a level scene holds it: a blank step object prefab, the arrow, the text box and its text.
		class Tut
		{
			public TestLevel Level;
			public TutorialManager Manager;
			public Image Box, Arrow;
			public Text Text;
		}

		/// <summary>
		/// Adds the manager, arrow and text box under the canvas inside TestLevel.Load's callback,
		/// before the level activates, then runs the test's own addObjects. number selects the
		/// level in section 1.
		/// </summary>
		static Tut LoadTutorialLevel(int number = 1, string[] map = null, System.Action<TestLevel> addObjects = null)
		{
			Tut t = new Tut();
			t.Level = TestLevel.Load(map, level =>
			{
				GameObject stepPrefab;
				// The step object is made while Engine.BuildingPrefabs is in effect, as a prefab
				// for the manager.
				using (Engine.BuildingPrefabs())
				{
					stepPrefab = new GameObject("TutorialStep");
				}
				Transform canvas = level.Root.transform.Find("Canvas");
				// The manager sits on a RectTransform child of the canvas.
				t.Manager = (Child<RectTransform>(canvas.gameObject, "TutorialManager").gameObject).AddComponent<TutorialManager>();
				t.Arrow = Child<Image>(canvas.gameObject, "Arrow");
				t.Box = Child<Image>(canvas.gameObject, "TextBG");
				t.Text = Child<Text>(t.Box.gameObject, "Text");
				Set.Set(t.Manager, "mTutorialObjectPrefab", stepPrefab);
				Set.Set(t.Manager, "mArrow", t.Arrow);
				Set.Set(t.Manager, "mTextBG", t.Box);
				Set.Set(t.Manager, "mTextField", t.Text);
				if (addObjects != null)
				{
					addObjects(level);
				}
			}, 1, number);
			return t;
		}

		/// <summary>
		/// Relies on the sprite names from TestLevel: a button counts as highlighted when its Image
		/// shows the sprite named command + "Highlight".
		/// </summary>
		static bool Highlighted(TestLevel level, Names command)
		{
			Sprite sprite = level.Palette[command].GetComponent<Image>().sprite;
			return sprite != null && sprite.name == command + "Highlight";
		}

		[Fact]
		public void LevelTutorialStepsEndByTimeCommandsAndRunThenTheWinMessageHoldsTheVictory()
		{
			Tut t = LoadTutorialLevel(map: new[] { ".S", "W." });
			TestLevel level = t.Level;
			// The first arrow of the first step; the same Image is checked for visibility across
			// steps.
			Image arrow = t.Manager.CurrentTutorial.mTutorialArrows[0].mArrowObj;
			Assert.Equal("Welcome!\nLet's go.", t.Text.text);
			Assert.Equal(new Vector2(0, 84), t.Box.rectTransform.anchoredPosition);
			Assert.True(arrow.gameObject.activeSelf);
			Assert.Equal(new Vector2(-412, 184), arrow.rectTransform.anchoredPosition);
			Assert.True(Managers.AudioSource.ContainsAudioClip("intro_1"));

			// The first step ends by time, between 6 and 6.5 s of game time counted from boot,
			// which includes Load's waits.
			Assert.True(Engine.StepUntil(() => t.Text.text == "Drag the forward command."));
			Assert.InRange(Time.time, 6f, 6.5f);
			Assert.False(arrow.gameObject.activeSelf);
			Assert.Equal(new Vector2(0, 284), t.Box.rectTransform.anchoredPosition);
			Assert.True(Highlighted(level, Names.MOVE_FORWARD));
			// A lone forward keeps the step; forward followed by left completes it and shows the
			// run step.
			level.Tap(Names.MOVE_FORWARD);
			Assert.Equal("Drag the forward command.", t.Text.text);
			level.Tap(Names.TURN_LEFT);
			Assert.Equal("Press run.", t.Text.text);

			// The program is now forward, left, forward. Play ends the last step, logs it and
			// moves the box off screen.
			level.Tap(Names.MOVE_FORWARD);
			level.Play();
			Assert.Contains("Log: Finished Last Tutorial", Engine.Logs);
			Assert.Equal(new Vector3(-1000, -1000, 0), t.Box.transform.position);

			Animator robot = level.Robot.GetComponentInChildren<Animator>();
			// The win message shows while the robot plays on. Victory starts between 2.8 and 3.2 s
			// later, and the box is off screen again by then.
			Assert.True(Engine.StepUntil(() => t.Text.text == "Well done!", 200));
			Assert.Equal(new Vector2(0, 284), t.Box.rectTransform.anchoredPosition);
			Engine.RunSeconds(2.8f);
			Assert.False(robot.GetCurrentAnimatorStateInfo(0).IsName("Victory"));
			Engine.RunSeconds(0.4f);
			Assert.True(robot.GetCurrentAnimatorStateInfo(0).IsName("Victory"));
			Assert.Equal(new Vector3(-1000, -1000, 0), t.Box.transform.position);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void CommandsInAnotherOrderKeepTheStepAndALoseMessageShowsThenTheStepsRunAgain()
		{
			// The tutorial file's times read the same on a device whose decimal separator is a comma.
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Tut t;
			// The original culture is restored even if Load throws. The game master gets a failure
			// action for the run that loses.
			try { t = LoadTutorialLevel(addObjects: level => Set.Set(level.GameMaster, "mFailureAction", level.GameMaster.gameObject.AddComponent<KeepScreenAwakeAction>())); }
			finally { CultureInfo.CurrentCulture = culture; }
			TestLevel level = t.Level;
			Assert.True(Engine.StepUntil(() => t.Text.text == "Drag the forward command."));
			// Left then forward keeps the step, and so does the next forward; the following left
			// moves it on, with all four taps in the queue.
			level.Tap(Names.TURN_LEFT);
			level.Tap(Names.MOVE_FORWARD);
			Assert.Equal("Drag the forward command.", t.Text.text);
			level.Tap(Names.MOVE_FORWARD);
			level.Tap(Names.TURN_LEFT);
			Assert.Equal("Press run.", t.Text.text);
			level.Play();

			// The losing run shows the lose message, which stays 1.3 s and is gone by 1.7 s, when
			// the steps start over from the first.
			Assert.True(Engine.StepUntil(() => t.Text.text == "Try again.", 300));
			Assert.Equal(new Vector2(0, 284), t.Box.rectTransform.anchoredPosition);
			Engine.RunSeconds(1.3f);
			Assert.Equal("Try again.", t.Text.text);
			Engine.RunSeconds(0.4f);
			Assert.Equal("Welcome!\nLet's go.", t.Text.text);
			// PauseTutorial toggles: the first call stops the voice and the second plays it again.
			t.Manager.PauseTutorial();
			Assert.False(Playing("intro_1"));
			t.Manager.PauseTutorial();
			Assert.True(Playing("intro_1"));
			Assert.Equal(new Vector2(0, 84), t.Box.rectTransform.anchoredPosition);
			Assert.True(t.Manager.CurrentTutorial.mTutorialArrows[0].mArrowObj.gameObject.activeSelf);
			Assert.True(Engine.StepUntil(() => t.Text.text == "Drag the forward command."));
			level.Tap(Names.MOVE_FORWARD);
			Assert.Equal("Drag the forward command.", t.Text.text);
			level.Tap(Names.TURN_LEFT);
			Assert.Equal("Press run.", t.Text.text);
			level.Play();
			// Each completed pass through the steps logs once, so the second pass makes two.
			Assert.Equal(2, Engine.Logs.Count(l => l == "Log: Finished Last Tutorial"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ArInfoHoldsTheLevelTutorialAndArModeRepeatsTheMenuTutorialUntilTurnedOff()
		{
			Menu m = null;
			ARInstructionsAction info = null;
			ARActivateAction activate = null;
			Tut t = LoadTutorialLevel(addObjects: level =>
			{
				level.Root.transform.Find("Canvas").tag = "CompubotUI";
				info = level.Root.AddComponent<ARInstructionsAction>();
				activate = level.Root.AddComponent<ARActivateAction>();
				// A menu tutorial that does not start by itself and has no final action, handed to
				// the reminder.
				m = BuildMenuTutorial(false, true, 0f, false);
				ARTutorialReminder reminder = level.Root.AddComponent<ARTutorialReminder>();
				Set.Set(reminder, "mTutorial", m.Tutorial);
			});
			Image arrow = t.Manager.CurrentTutorial.mTutorialArrows[0].mArrowObj;
			// Showing the AR info hides the level tutorial's box and arrow.
			info.ExecuteAction();
			Assert.True(Managers.ARManager.ARInformation.activeSelf);
			Assert.False(t.Box.gameObject.activeSelf);
			Assert.False(arrow.gameObject.activeSelf);
			Engine.RunSeconds(5f);
			// Activating AR hides the info. The reminder then starts the menu tutorial after about
			// 12 s (hidden at 11.8, shown at 12.1), it ends after its 5 s, and it starts again
			// within 7 s.
			activate.ExecuteAction();
			Assert.True(Managers.ARManager.ARActivated);
			Assert.False(Managers.ARManager.ARInformation.activeSelf);

			Engine.RunSeconds(11.8f);
			Assert.False(m.Box.gameObject.activeSelf);
			Engine.RunSeconds(0.3f);
			Assert.True(m.Box.gameObject.activeSelf);
			Assert.True(Playing("Voice1"));
			Engine.RunSeconds(5.2f);
			Assert.False(m.Box.gameObject.activeSelf);
			Engine.RunSeconds(7f);
			Assert.True(m.Box.gameObject.activeSelf);
			Assert.Equal("Hello\nthere", m.Text.text);
			Assert.Equal("Welcome!\nLet's go.", t.Text.text);

			// A second info action turns AR off, hides the menu tutorial and brings back the level
			// tutorial, which goes on to its next step. No reminder shows in the 13 s after.
			info.ExecuteAction();
			Assert.False(Managers.ARManager.ARActivated);
			Assert.False(m.Box.gameObject.activeSelf);
			Assert.True(t.Box.gameObject.activeSelf);
			Assert.True(arrow.gameObject.activeSelf);
			Assert.True(Engine.StepUntil(() => t.Text.text == "Drag the forward command.", 200));
			Engine.RunSeconds(13f);
			Assert.False(m.Box.gameObject.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AStepWhoseTextsAndVoicesAreListsShowsOneWholeTextWithItsLineBreaks()
		{
			// A one-step tutorial file in JSON whose text and audio are lists, named like the
			// level's own file.
			TextAsset file = new TextAsset(@"{""steps"":[{""trigger"":{""type"":""TUTORIAL_TRIGGER_TIME"",""time"":60},""text"":[""One\ntwo\nthree\nfour"",""Hi"",""Bye""],""audio"":[""intro_1"",""intro_1"",""intro_1""]}]}") { name = "Tutorial1_1" };
			// Root is still inactive here, so the manager is found with includeInactive true.
			Tut t = LoadTutorialLevel(addObjects: level => Set.Set(level.Root.GetComponentInChildren<TutorialManager>(true), "tutorialStringList", new List<TextAsset> { file }));
			// Whichever text is chosen, it appears whole, with its line breaks.
			Assert.Contains(t.Text.text, new[] { "One\ntwo\nthree\nfour", "Hi", "Bye" });
			Assert.Empty(Engine.Exceptions);
		}

		/// <summary>
		/// A step component on a new child of Root, with its text and text position set; the caller
		/// sets the trigger fields.
		/// </summary>
		static T Step<T>(TestLevel level, string text, float x = 0, float y = 0) where T : TutorialType
		{
			GameObject go = new GameObject(text);
			go.transform.SetParent(level.Root.transform, false);
			T step = go.AddComponent<T>();
			Set.Set(step, "mText", text);
			Set.Set(step, "mTextPosition", new Vector2(x, y));
			return step;
		}

		[Fact]
		public void StepsGivenInTheSceneComeBeforeTheFileAndALevelWithNeitherPlaysWithoutATutorial()
		{
			Tut t = LoadTutorialLevel(map: new[] { ".S", "W." }, addObjects: level =>
			{
				TutorialTriggerTime first = Step<TutorialTriggerTime>(level, "Scene step.", 512, 300);
				// The scene's first step ends after 5 s. The next ends on TURN_RIGHT and
				// highlights that button.
				Set.Set(first, "mTime", 5f);
				TutorialTriggerCommands turn = Step<TutorialTriggerCommands>(level, "Turn right.");
				Set.Set(turn, "mStringCommandList", new List<string> { "TURN_RIGHT" });
				Set.Set(turn, "mCommandsToHighlight", new List<RobotCommand> { level.Palette[Names.TURN_RIGHT] });
				// The finder's list holds the steps in order. The assertions show they take the
				// place of the file's steps, since the file's intro_1 voice is never loaded.
				TutorialManagerFinder finder = level.Root.AddComponent<TutorialManagerFinder>();
				Set.Set(finder, "mTutorialList", new List<TutorialType> { first, turn, Step<TutorialTriggerRun>(level, "Run it.") });
			});
			TestLevel level = t.Level;
			Assert.Equal("Scene step.", t.Text.text);
			Assert.Equal(new Vector2(0, 84), t.Box.rectTransform.anchoredPosition);
			Assert.False(Managers.AudioSource.ContainsAudioClip("intro_1"));
			Assert.True(Engine.StepUntil(() => t.Text.text == "Turn right."));
			Assert.True(Highlighted(level, Names.TURN_RIGHT));
			level.Tap(Names.TURN_RIGHT);
			Assert.Equal("Run it.", t.Text.text);
			level.Play();
			Assert.Contains("Log: Finished Last Tutorial", Engine.Logs);

			// Level 2 has neither scene steps nor a file, so the box and arrow stay hidden and a
			// warning is logged. On map ".S", "W." the robot starts at x 1, z 0 facing +z, and
			// forward, left, forward reaches the win at x 0, z 1.
			t = LoadTutorialLevel(2, new[] { ".S", "W." });
			Assert.False(t.Box.gameObject.activeSelf);
			Assert.False(t.Arrow.gameObject.activeSelf);
			Assert.Contains("Warning: There are no tutorials in this level", Engine.Logs);
			t.Level.Tap(Names.MOVE_FORWARD);
			t.Level.Tap(Names.TURN_LEFT);
			t.Level.Tap(Names.MOVE_FORWARD);
			t.Level.Play();
			Animator robot = t.Level.Robot.GetComponentInChildren<Animator>();
			Assert.True(Engine.StepUntil(() => robot.GetCurrentAnimatorStateInfo(0).IsName("Victory"), 150));
			Assert.Empty(Engine.Exceptions);
		}
		#endregion
	}
}

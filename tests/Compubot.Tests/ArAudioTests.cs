using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityLib;
using Xunit;
using static Startup.Boot;
using Hits = SA.Analytics.Google.Manager;
using static Compubot.Tests.TestGame;

namespace Compubot.Tests
{
	public class ArAudioTests
	{
		#region Sound

		// A sound action holder as a scene holds it: its clip, pool, delay and play configuration.
		static PlayAudioClipActionHolder Holder(GameObject parent, string clip, float length, AudioPools pool, float delay = 0f,
			AudioSourceManager.PlaybackType playback = AudioSourceManager.PlaybackType.IgnoreReplay)
		{
			PlayAudioClipActionHolder holder = new GameObject(clip + "Action").AddComponent<PlayAudioClipActionHolder>();
			holder.transform.SetParent(parent.transform);
			// The placeholder length decides how long a source counts as playing in game time,
			// which the later time and isPlaying checks rely on.
			holder.ClipToPlay = AudioClip.CreatePlaceholder(clip, length);
			holder.PoolId = pool;
			// The delay is in seconds: the Click holder's 0.5 is why the first test waits 0.55 s
			// before its click source exists.
			Set(holder, "mDelay", delay);
			// The play configuration defaults to IgnoreReplay, and the manager test passes
			// ForceReplay and Mix to see a repeated clip restart or get a second source.
			Set(holder, "mConfiguration", new AudioSourceManager.Configuration { PlaybackType = playback });
			return holder;
		}

		static AudioSource[] Sources(string clip)
		{
			// Only AudioSource components on the audio source manager's own object are searched,
			// so sources made at another object, such as the speaker, are not counted.
			return Managers.AudioSource.GetComponents<AudioSource>().Where(s => s.clip != null && s.clip.name == clip).ToArray();
		}

		static GameObject Image(GameObject parent, string name)
		{
			GameObject image = new GameObject(name);
			image.transform.SetParent(parent.transform);
			// The Image component is what the menu and tutorial fields take, and the GameObject is
			// returned so its activeSelf can be checked.
			image.AddComponent<Image>();
			return image;
		}

		// Loads a scene whose objects the build puts in, and steps into it.
		static void LoadScene(string name, System.Action build)
		{
			// The build is registered for this scene name before the load call, so its objects are
			// created as part of that scene.
			TestGame.OnSceneLoaded(name, build);
			UnityEngine.SceneManagement.SceneManager.LoadScene(name);
			// Two frames are advanced so the test works on the loaded scene rather than on one
			// still loading.
			Engine.Step(2);
		}

		[Fact]
		public void OptionsMenuMutesAndRestoresThePoolsThatActionHoldersPlayThrough()
		{
			TestGame.Boot();
			// Hits is a static list shared across tests, so it is emptied before counting the four
			// events this test expects.
			Hits.Hits.Clear();
			OptionsMenu menu = null;
			PlayAudioClipActionHolder music = null;
			GameObject soundOn = null, soundOff = null, musicOn = null, musicOff = null;
			LoadScene("MainMenu", () =>
			{
				GameObject options = new GameObject("OptionsMenu");
				// The options object stays inactive until all its fields are set, so whatever runs
				// on activation already sees the images and the click action.
				options.SetActive(false);
				music = Holder(options, "Theme", 60f, AudioPools.Music);
				menu = options.AddComponent<OptionsMenu>();
				Set(menu, "mSoundButtonOn", (soundOn = Image(options, "SoundOn")).GetComponent<Image>());
				Set(menu, "mSoundButtonOff", (soundOff = Image(options, "SoundOff")).GetComponent<Image>());
				Set(menu, "mMusicButtonOn", (musicOn = Image(options, "MusicOn")).GetComponent<Image>());
				Set(menu, "mMusicButtonOff", (musicOff = Image(options, "MusicOff")).GetComponent<Image>());
				// Click is a 0.2 s clip in the UI pool with a 0.5 s delay, so each toggle's click
				// starts only half a second after the toggle.
				Set(menu, "mAudioAction", Holder(options, "Click", 0.2f, AudioPools.UI, 0.5f));
				options.SetActive(true);
			});
			// With both options on at the start, only the On images are active.
			Assert.True(soundOn.activeSelf && !soundOff.activeSelf && musicOn.activeSelf && !musicOff.activeSelf);
			music.ExecuteAction();
			AudioSource theme = Assert.Single(Sources("Theme"));
			Assert.True(theme.isPlaying);

			menu.ToggleMusic();
			Assert.True(!musicOn.activeSelf && musicOff.activeSelf && !Managers.Options.MusicEnabled);
			// Muting music sets the Theme source's volume to 0 but leaves it playing, and the
			// toggle's click does not exist yet because of its delay.
			Assert.Equal(0f, theme.volume);
			Assert.True(theme.isPlaying);
			Assert.Empty(Sources("Click"));
			// 0.55 s passes the 0.5 s delay: the click source now exists and plays at full volume,
			// since sound effects are still on.
			Engine.RunSeconds(0.55f);
			Assert.True(Assert.Single(Sources("Click")).isPlaying);
			Assert.Equal(1f, Sources("Click")[0].volume);

			// The 1 s wait lets the first 0.2 s click end before sound effects are toggled.
			Engine.RunSeconds(1f);
			menu.ToggleSoundFX();
			Assert.True(!soundOn.activeSelf && soundOff.activeSelf && !Managers.Options.SoundFXEnabled);
			Engine.RunSeconds(0.55f);
			Assert.True(Sources("Click")[0].isPlaying);
			// Turning sound effects off mutes even the delayed click of that same toggle, which
			// plays at volume 0.
			Assert.Equal(0f, Sources("Click")[0].volume);

			Engine.RunSeconds(1f);
			menu.ToggleMusic();
			menu.ToggleSoundFX();
			Assert.Equal(1f, theme.volume);
			Assert.Equal(1f, Sources("Click")[0].volume);
			Assert.True(soundOn.activeSelf && musicOn.activeSelf);
			// Each toggle sends one hit naming the option and its new state, in call order.
			Assert.Equal(new[] { "Music_Disabled", "SFX_Disabled", "Music_Enabled", "SFX_Enabled" },
				Hits.Hits.Select(h => h.Action));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AudioSourceManagerReplaysStopsPausesAndRefusesByItsRules()
		{
			TestGame.Boot();
			GameObject scene = null;
			PlayAudioClipActionHolder ignore = null, force = null, mix = null, voice = null;
			LoadScene("Level", () =>
			{
				scene = new GameObject("Sounds");
				ignore = Holder(scene, "Crush", 2f, AudioPools.SFX);
				force = Holder(scene, "Push", 2f, AudioPools.SFX, 0f, AudioSourceManager.PlaybackType.ForceReplay);
				mix = Holder(scene, "Zap", 2f, AudioPools.Robot, 0f, AudioSourceManager.PlaybackType.Mix);
				voice = Holder(scene, "Voice", 5f, AudioPools.SFX);
			});

			// A clip already playing: ignored, restarted or mixed in a second source.
			foreach (PlayAudioClipActionHolder holder in new[] { ignore, force, mix }) holder.ExecuteAction();
			Engine.RunSeconds(1f);
			// The second calls come 1 s into the 2 s clips: Crush keeps its one source near 1 s,
			// Push restarts near 0, and Zap gets a second playing source.
			foreach (PlayAudioClipActionHolder holder in new[] { ignore, force, mix }) holder.ExecuteAction();
			Assert.True(Assert.Single(Sources("Crush")).time > 0.9f);
			Assert.True(Assert.Single(Sources("Push")).time < 0.1f);
			Assert.Equal(2, Sources("Zap").Count(s => s.isPlaying));

			// Stop stops every source of the clip; stopping a silent clip warns.
			Managers.AudioSource.Stop(mix.ClipToPlay);
			Assert.DoesNotContain(Sources("Zap"), s => s.isPlaying);
			Managers.AudioSource.Stop("Zap");
			Assert.Contains("Warning: Could not find clip Zap to stop in any pool.", Engine.Logs);

			// Pausing a clip pauses each of its sources, keeping its place, until it is unpaused; a clip never played warns.
			voice.ExecuteAction();
			// Zap is played twice again so that two of its sources are paused together.
			mix.ExecuteAction();
			mix.ExecuteAction();
			Engine.RunSeconds(1f);
			// Logs are cleared so the warning check below sees only what the pause calls log.
			Engine.Logs.Clear();
			Managers.AudioSource.PauseClip("Voice", true);
			Managers.AudioSource.PauseClip("Zap", true);
			Assert.DoesNotContain(Sources("Zap"), s => s.isPlaying);
			// A second of game time passes while paused, and the Voice source must neither advance
			// nor end.
			Engine.RunSeconds(1f);
			AudioSource voiceSource = Assert.Single(Sources("Voice"));
			Assert.False(voiceSource.isPlaying);
			// Pausing an already paused clip again leaves it paused and logs no warning.
			Managers.AudioSource.PauseClip("Voice", true);
			Assert.False(voiceSource.isPlaying);
			Managers.AudioSource.PauseClip("Voice", false);
			Assert.True(voiceSource.isPlaying);
			// Voice had played 1 s before the pause, so it resumes at about 1 s, not at 2 s.
			Assert.InRange(voiceSource.time, 0.9f, 1.1f);
			Assert.DoesNotContain(Engine.Logs, l => l.StartsWith("Warning"));
			Managers.AudioSource.PauseClip("Nothing", true);
			Assert.Contains("Warning: Could not pause non-existent clip Nothing.", Engine.Logs);

			// A clip plays from the pool and at the object asked for, where a paused source keeps its clip.
			GameObject speaker = new GameObject("Speaker");
			AudioSourceManager.Configuration at = new AudioSourceManager.Configuration { Transform = speaker.transform };
			AudioClip hum = AudioClip.CreatePlaceholder("Hum", 5f), ding = AudioClip.CreatePlaceholder("Ding", 5f);
			// Hum is played on the speaker object itself, through the SFX pool.
			Managers.AudioSource.Play("SFX", hum, at);
			Engine.RunSeconds(1f);
			Managers.AudioSource.PauseClip("Hum", true);
			// The paused Hum source at the speaker is not reused: Ding gets a second source there,
			// and the call without a transform plays Ding on the manager's object, so the speaker
			// ends with Hum then Ding.
			Managers.AudioSource.Play("SFX", ding, at);
			Managers.AudioSource.Play("SFX", ding);
			Assert.Equal(new[] { "Hum", "Ding" }, speaker.GetComponents<AudioSource>().Select(s => s.clip.name));
			Assert.True(Assert.Single(Sources("Ding")).isPlaying);
			Assert.Single(Managers.AudioSource.GetAudioSources(speaker.transform, "SFX", ding, true));
			Assert.Same(speaker, Managers.AudioSource.GetAvailableSource(speaker.transform).gameObject);
			// Of the two Push calls by name that follow, exactly one leaves a playing source, and
			// it carries the SFX pool's 0.5 volume.
			Managers.AudioSource.SetPoolVolume("SFX", 0.5f);
			Managers.AudioSource.Play("UI", "Push");
			Managers.AudioSource.Play("SFX", "Push");
			Assert.Equal(0.5f, Assert.Single(Sources("Push"), s => s.isPlaying).volume);

			// Pausing all skips a destroyed object's sources; at most twenty sources exist however many clips play.
			Object.Destroy(speaker);
			// The destroyed speaker is gone after this frame, so PauseAll runs without it and its
			// sources.
			Engine.Step();
			Managers.AudioSource.PauseAll();
			Assert.False(Sources("Ding")[0].isPlaying);
			// Even with earlier sources still present, twenty more plays leave exactly 20 sources
			// on the manager's object.
			for (int i = 0; i < 20; i++) Managers.AudioSource.Play("UI", AudioClip.CreatePlaceholder("Tick" + i, 5f));
			Assert.Equal(20, Managers.AudioSource.GetComponents<AudioSource>().Length);

			// A pool that does not exist cannot be set; a disabled manager plays nothing.
			Managers.AudioSource.SetPoolVolume("Ambience", 0f);
			Assert.Contains("Error: Cannot set volume for non-existent pool Ambience.", Engine.Logs);
			Managers.AudioSource.IsEnabled = false;
			Holder(scene, "Beep", 1f, AudioPools.UI).ExecuteAction();
			Assert.Empty(Sources("Beep"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AudioManagerSingletonPlaysAndStopsClipsOnObjectsThroughAudioSourceScripts()
		{
			TestGame.Boot();
			AudioSourceScript sourcePrefab;
			// The source prefab pairs TimedDestruction with AudioSourceScript, and the test later
			// sees finished sounds' objects disappear from the speaker.
			using (Engine.BuildingPrefabs())
			{
				GameObject prefab = new GameObject("AudioSource");
				prefab.AddComponent<TimedDestruction>();
				sourcePrefab = prefab.AddComponent<AudioSourceScript>();
			}
			AudioManager first = null;
			GameObject speaker = null;
			// The same build runs for both scenes and so makes a second AudioManager in Other,
			// while first keeps only the one from Level.
			System.Action build = () =>
			{
				GameObject manager = new GameObject("AudioManager");
				manager.SetActive(false);
				AudioManager audio = manager.AddComponent<AudioManager>();
				Set(audio, "audioSourcePrefab", sourcePrefab);
				Set(audio, "soundEffects", new List<AudioClip> { AudioClip.CreatePlaceholder("Beep", 1f), AudioClip.CreatePlaceholder("Hum", 10f) });
				Set(audio, "musicTracks", new List<AudioClip> { AudioClip.CreatePlaceholder("Song", 30f) });
				manager.SetActive(true);
				first = first ?? audio;
				speaker = new GameObject("Speaker");
			};
			LoadScene("Level", build);
			LoadScene("Other", build);
			// After the second load the singleton is still the first manager and only one
			// AudioManager object remains, so the duplicate does not survive.
			Assert.Same(first, AudioManager.Instance);
			Assert.Single(Object.FindObjectsOfType<AudioManager>());

			// Each PlayAudio with SOUND and a transform creates a child of the speaker named after
			// the clip, as the Find("Hum") below shows.
			AudioManager.Instance.PlayAudio("Beep", AudioManager.AudioType.SOUND, speaker.transform);
			AudioManager.Instance.PlayAudio("Hum", AudioManager.AudioType.SOUND, speaker.transform);
			Assert.True(AudioManager.Instance.IsPlayingAudio("Beep", speaker.transform));
			AudioSource hum = speaker.transform.Find("Hum").GetComponent<AudioSource>();
			Assert.True(hum.isPlaying && hum.clip.name == "Hum");

			// Stopping Hum by name removes its source object by the next frame, while Beep keeps
			// playing.
			AudioManager.Instance.StopSounds("Hum");
			Engine.Step();
			// Comparing with == null is true for a destroyed component, so this checks that the
			// Hum object was destroyed.
			Assert.True(hum == null);
			Assert.False(AudioManager.Instance.IsPlayingAudio("Hum", speaker.transform));
			Assert.True(AudioManager.Instance.IsPlayingAudio("Beep", speaker.transform));
			// 1.1 s outlasts Beep's 1 s clip, after which no child is left on the speaker.
			Engine.RunSeconds(1.1f);
			Assert.Equal(0, speaker.transform.childCount);

			// Random tracks: any can play; music on one object replaces only its own.
			Transform[] parents = Enumerable.Range(0, 20).Select(i => new GameObject("P" + i).transform).ToArray();
			// With twenty parents each picking at random between Beep and Hum, at least one Hum is
			// expected, without fixing which parent gets it.
			foreach (Transform p in parents) AudioManager.Instance.PlaySoundAtRandom(p, "Beep", "Hum");
			Assert.Contains(parents, p => p.Find("Hum") != null);
			// parents[0] gets music twice and ends with a single playing Song, while parents[1]'s
			// Song keeps playing.
			foreach (Transform p in new[] { parents[0], parents[1], parents[0] }) AudioManager.Instance.PlayMusicAtRandom(p, 1f, "Song");
			Engine.Step();
			Assert.True(parents[1].Find("Song").GetComponent<AudioSource>().isPlaying);
			Assert.Single(parents[0].GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip.name == "Song");

			// Music fades in to the music volume and fades out apart from the sound volume.
			AudioManager.Instance.PlayAudioFade("Song", AudioManager.AudioType.MUSIC, speaker.transform, 1f, true);
			Engine.RunSeconds(1.5f);
			AudioSource song = speaker.transform.Find("Song").GetComponent<AudioSource>();
			Assert.Equal(0.8f, song.volume);
			// The fade leaves the song at 0.32 rather than 0, so the sound volume of 0 set here is
			// not applied to music.
			AudioManager.Instance.SetVolume(AudioManager.AudioType.SOUND, 0f);
			AudioManager.Instance.FadeOutAudio(0.5f, 0.5f, "Song", AudioManager.AudioType.MUSIC);
			Engine.RunSeconds(1f);
			Assert.Equal(0.32f, song.volume, 3);
			Assert.Empty(Engine.Exceptions);
		}

		#endregion

		#region AR

		/// <summary>
		/// Handles on one AR level's objects, filled by LoadArLevel so the tests can drive and
		/// check them.
		/// </summary>
		class ArLevel
		{
			public TestLevel Level;
			public GameObject Stage, Camera, TargetChild, Canvas;
			public Vuforia.TrackableBehaviour Tracker;
			public ARInstructionsAction Instructions, ForcedInstructions;
			public ARActivateAction Activate;
			public TutorialManager Tutorial;
			public Transform Grid { get { return Level.Grid.transform; } }
		}

		// A level scene with its AR objects: the stage, the AR camera, the stage image target, the tagged UI canvas with
		// the AR buttons' actions, and a level tutorial of one long step.
		static ArLevel LoadArLevel(string[] map = null)
		{
			ArLevel ar = new ArLevel();
			// The AR objects are built inside the level load so they exist when the level starts,
			// and the second AR test shows what a level without them reports.
			ar.Level = TestLevel.Load(map, level =>
			{
				Transform root = level.Root.transform;
				ar.Stage = Child(root, "Stage");
				ar.Stage.tag = "Stage";
				ar.Camera = Child(root, "ARCamera");
				ar.Camera.AddComponent<Vuforia.VuforiaBehaviour>();
				GameObject stageTarget = Child(root, "StageTarget");
				ar.Tracker = stageTarget.AddComponent<Vuforia.TrackableBehaviour>();
				Vuforia.StageTrackableEventHandler target = stageTarget.AddComponent<Vuforia.StageTrackableEventHandler>();
				ar.TargetChild = Child(target.transform, "StageContent");
				// The target's child is assigned as a scene would hold it, and it stays hidden
				// until tracking is on and the target is seen.
				Set(target, "mChildObject", ar.TargetChild);
				ar.Canvas = root.Find("Canvas").gameObject;
				// The canvas is found by this tag, as the error logged for the level without it
				// shows.
				ar.Canvas.tag = "CompubotUI";
				ar.Instructions = Child(ar.Canvas.transform, "ARButton").AddComponent<ARInstructionsAction>();
				ar.ForcedInstructions = Child(ar.Canvas.transform, "ARHelpButton").AddComponent<ARInstructionsAction>();
				// This flag marks the help button, which shows the information again even after AR
				// has been used once.
				Set(ar.ForcedInstructions, "mForceInformationScreen", true);
				ar.Activate = Child(ar.Canvas.transform, "ARStartButton").AddComponent<ARActivateAction>();
				ar.Tutorial = (Child(ar.Canvas.transform, "Tutorial")).AddComponent<TutorialManager>();
				TutorialTriggerTime step = (Child(ar.Tutorial.transform, "Step")).AddComponent<TutorialTriggerTime>();
				// A 1000 s time trigger keeps the single step running for the whole test, so only
				// pausing and resuming change it.
				Set(step, "mTime", 1000f);
				Set(ar.Tutorial, "mTutorialList", new List<TutorialType> { step });
				Set(ar.Tutorial, "mArrow", Image(ar.Tutorial.gameObject, "Arrow").GetComponent<Image>());
				Set(ar.Tutorial, "mTextBG", Image(ar.Tutorial.gameObject, "TextBG").GetComponent<Image>());
				Set(ar.Tutorial, "mTextField", Child(ar.Tutorial.transform, "Text").AddComponent<Text>());
			});
			// Cleared after loading so that the AR tests count only their own analytics actions.
			Hits.Hits.Clear();
			return ar;
		}

		[Fact]
		public void ARModeShowsItsInformationThenCarriesTheGridOnTheStageTargetAndBack()
		{
			ArLevel ar = LoadArLevel();
			GameObject info = Managers.ARManager.ARInformation;
			Assert.Same(ar.Canvas.transform, info.transform.parent);
			Assert.False(info.activeSelf || ar.Camera.activeSelf || ar.TargetChild.activeSelf || Managers.ARManager.ARActivated);
			Assert.True(ar.Stage.activeSelf);
			Assert.False(ar.Tutorial.IsCurrentTutorialPaused());

			// The first AR button press opens the information panel and pauses the tutorial
			// instead of switching AR on.
			ar.Instructions.ExecuteAction();
			Assert.True(info.activeSelf);
			Assert.True(ar.Tutorial.IsCurrentTutorialPaused());

			// Start hides the panel and switches AR on, but the target content stays hidden until
			// the tracker reports TRACKED.
			ar.Activate.ExecuteAction();
			Engine.Step();
			Assert.False(info.activeSelf || ar.TargetChild.activeSelf);
			// Once the target is tracked, the grid moves under the target's content and the stage
			// is hidden, while the tutorial stays paused.
			ar.Tracker.SetStatus(Vuforia.TrackableBehaviour.Status.TRACKED);
			Assert.True(Managers.ARManager.ARActivated && ar.Camera.activeSelf && ar.TargetChild.activeSelf);
			Assert.Same(ar.TargetChild.transform, ar.Grid.parent);
			Assert.False(ar.Stage.activeSelf);
			Assert.True(ar.Tutorial.IsCurrentTutorialPaused());

			// A second AR button press with AR on turns AR off: the grid goes back to the scene
			// root at the origin, the stage shows and the tutorial resumes.
			ar.Instructions.ExecuteAction();
			Engine.Step();
			Assert.False(Managers.ARManager.ARActivated || ar.Camera.activeSelf || ar.TargetChild.activeSelf || info.activeSelf);
			Assert.Null(ar.Grid.parent);
			Assert.Equal(Vector3.zero, ar.Grid.position);
			Assert.True(ar.Grid.gameObject.activeInHierarchy && ar.Stage.activeSelf);
			Assert.False(ar.Tutorial.IsCurrentTutorialPaused());
			Assert.Equal(new[] { "AR_Mode_Enabled", "AR_Mode_Disabled" }, Hits.Hits.Select(h => h.Action));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ARButtonsToggleOnceUsedShowForcedHelpAndStopAfterAVictory()
		{
			// This map lets one forward move be played to a victory later in the test.
			ArLevel ar = LoadArLevel(new[] { "S", "W" });
			// Tracking is reported first, so AR content appears as soon as AR is switched on.
			ar.Tracker.SetStatus(Vuforia.TrackableBehaviour.Status.TRACKED);
			GameObject info = Managers.ARManager.ARInformation;
			// Information, start, then the AR button again: AR has now been used once and is off,
			// with the tutorial running.
			ar.Instructions.ExecuteAction();
			ar.Activate.ExecuteAction();
			ar.Instructions.ExecuteAction();
			Assert.False(Managers.ARManager.ARActivated || ar.Tutorial.IsCurrentTutorialPaused());

			// Used once: the AR button turns AR straight on, pausing the tutorial itself.
			ar.Instructions.ExecuteAction();
			Assert.True(Managers.ARManager.ARActivated && ar.TargetChild.activeSelf && ar.Tutorial.IsCurrentTutorialPaused());
			Assert.False(info.activeSelf);

			// The help button shows the information again; the start button then only hides it.
			ar.ForcedInstructions.ExecuteAction();
			Assert.True(info.activeSelf && Managers.ARManager.ARActivated);
			ar.Activate.ExecuteAction();
			Assert.False(info.activeSelf);
			Assert.True(Managers.ARManager.ARActivated);
			Assert.Same(ar.TargetChild.transform, ar.Grid.parent);

			// After a victory neither button does anything.
			ar.Level.Tap(Commands.Names.MOVE_FORWARD);
			ar.Level.PlayToEnd();
			Assert.True(ar.Level.GameMaster.Victory);
			ar.Instructions.ExecuteAction();
			ar.ForcedInstructions.ExecuteAction();
			ar.Activate.ExecuteAction();
			// Nothing changed: AR is still on, the panel hidden and the stage hidden.
			Assert.True(Managers.ARManager.ARActivated && !info.activeSelf && !ar.Stage.activeSelf);
			// The AR hits in order: the setup's on and off, the direct switch-on, then the forced
			// help showing the tutorial.
			Assert.Equal(new[] { "AR_Mode_Enabled", "AR_Mode_Disabled", "AR_Mode_Enabled", "Show_AR_Tutorial" }, Hits.Hits.Select(h => h.Action).Where(a => a.Contains("AR_")));

			// The next level has no AR objects: AR starts off and each missing one is reported.
			Assert.True(Engine.StepUntil(() => Managers.Scene.CurrentSceneName == LevelName(1, 2), 900));
			Engine.Step(2);
			Assert.False(Managers.ARManager.ARActivated);
			// Each missing AR object is logged and AR stays off, without any exception being
			// thrown.
			Assert.Contains("Warning: Could not find a stage object in this scene", Engine.Logs);
			Assert.Contains("Warning: Could not find VuforiaBehavior", Engine.Logs);
			Assert.Contains("Warning: Image Target Behaviour could not be found", Engine.Logs);
			Assert.Contains("Error: Could not find object with tag: CompubotUI", Engine.Logs);
			Assert.Empty(Engine.Exceptions);
		}

		#endregion
	}
}

using System.Collections.Generic;
using System.Linq;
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
			public OpenURLAction Extra;
		}

		static Menu BuildMenuTutorial(bool startAutomatically, bool canSkip, float delay)
		{
			Menu m = new Menu();
			GameObject root = new GameObject("Tutorial");
			root.SetActive(false);
			m.Box = Child<Image>(root, "TextBG");
			m.Text = Child<Text>(m.Box.gameObject, "Text");
			m.Picture = Child<Image>(root, "Picture");
			m.Extra = Child<OpenURLAction>(root, "Extra");
			m.Extra.URLtoVisit = "http://compubot.example/help";
			LoadSceneAction final = Child<LoadSceneAction>(root, "Final");
			final.TargetSceneName = Scenes.Names.MainMenu.ToString();
			MenuTutorialEntry first = Entry(root, "Voice1", 2f, "Hello/nthere", 0f);
			Set.Set(first, "optionalImage", m.Picture);
			first.extraActionsList.Add(m.Extra);
			Set.Set(first.audioClipActionHolder, "mDelay", delay);
			MenuTutorialEntry second = Entry(root, "Voice2", 1f, "Second", 3f);
			MenuTutorialList list = Child<MenuTutorialList>(root, "List");
			Set.Set(list, "mTutorialList", new List<MenuTutorialEntry> { first, second });
			Set.Set(list, "mFinalAction", final);
			Set.Set(list, "mStartAutomatically", startAutomatically);
			m.Tutorial = root.AddComponent<MenuTutorial>();
			Set.Set(m.Tutorial, "mTextBG", m.Box);
			Set.Set(m.Tutorial, "mText", m.Text);
			Set.Set(m.Tutorial, "mCanSkipTutorial", canSkip);
			root.SetActive(true);
			return m;
		}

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

		static T Child<T>(GameObject parent, string name) where T : Component
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child.AddComponent<T>();
		}

		static bool Playing(string clip)
		{
			return Managers.AudioSource.GetComponents<AudioSource>().Any(s => s.clip != null && s.clip.name == clip && s.isPlaying);
		}

		static Menu StartComic(bool startAutomatically = true, bool canSkip = true, float delay = 0f)
		{
			TestGame.Boot();
			Menu m = null;
			TestGame.OnSceneLoaded("FirstComic", () => m = BuildMenuTutorial(startAutomatically, canSkip, delay));
			SceneManager.LoadScene("FirstComic");
			Engine.Step(2);
			return m;
		}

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
			Engine.RunSeconds(1.8f);
			Assert.Equal("Hello\nthere", m.Text.text);
			Engine.RunSeconds(0.3f);
			Assert.Equal("Second", m.Text.text);
			Assert.False(m.Picture.gameObject.activeSelf);
			Assert.True(Playing("Voice2"));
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
			m.Tutorial.StopTutorial();
			Engine.Step();
			Assert.False(m.Box.gameObject.activeSelf);
			Assert.False(Playing("Voice1"));
			Engine.RunSeconds(3f);
			Assert.Equal("Hello\nthere", m.Text.text);

			Click();
			m.Tutorial.StopTutorial();
			Assert.False(Playing("Voice1"));

			int finished = 0;
			m.Tutorial.StartTutorial(() => finished++);
			Assert.True(m.Box.gameObject.activeSelf);
			Assert.True(Playing("Voice1"));
			Engine.RunSeconds(1.8f);
			Assert.Equal("Hello\nthere", m.Text.text);
			Engine.RunSeconds(0.3f);
			Assert.Equal("Second", m.Text.text);
			Engine.RunSeconds(2.6f);
			Assert.Equal("FirstComic", SceneManager.GetActiveScene().name);
			Engine.RunSeconds(0.5f);
			Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
			Assert.Equal(1, finished);
		}
		[Fact]
		public void MenuTutorialStartsWhenAskedWaitsTheVoiceDelayIgnoresClicksWhenUnskippableAndASecondStart()
		{
			Menu m = StartComic(startAutomatically: false, canSkip: false, delay: 1f);
			Engine.RunSeconds(1f);
			Assert.False(m.Box.gameObject.activeSelf);
			Assert.Empty(Engine.OpenedUrls);

			m.Tutorial.StartTutorial();
			Assert.True(m.Box.gameObject.activeSelf);
			Assert.Equal("Hello\nthere", m.Text.text);
			Engine.RunSeconds(0.8f);
			Assert.False(Playing("Voice1"));
			Click();
			m.Tutorial.StartTutorial();
			Engine.RunSeconds(0.4f);
			Assert.True(Playing("Voice1"));
			Engine.RunSeconds(1.6f);
			Assert.Equal("Hello\nthere", m.Text.text);
			Engine.RunSeconds(0.3f);
			Assert.Equal("Second", m.Text.text);
			Assert.Single(Engine.OpenedUrls);
		}
		#endregion
	}
}

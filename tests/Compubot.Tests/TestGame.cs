using System;
using System.IO;
using Startup;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Compubot.Tests
{
	// Boots the game as the player does, with a persistent data folder of the test's own.
	public static class TestGame
	{
		public static Managers Boot(string firstScene = Startup.Boot.FirstScene)
		{
			// Each boot gets a new folder, so saved progress never carries from one test to the
			// next.
			string dataPath = Path.Combine(Path.GetTempPath(), "compubot-tests", Guid.NewGuid().ToString("N"));
			Engine.EchoLogs = false;
			Managers managers = Startup.Boot.Start(dataPath, firstScene);
			Assert.True(Engine.StepUntil(() => managers.IsInitialized, 10));
			Engine.Step(2);
			return managers;
		}

		public static GameObject Child(Component parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child;
		}

		public static GameObject Child(GameObject parent, string name) { return Child(parent.transform, name); }

		public static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 1e-3f, "Expected " + expected + ", actual " + actual); }

		// Builds a scene's objects when the engine loads the scene with that name, as the scene file would hold them.
		public static void OnSceneLoaded(string sceneName, Action build)
		{
			// The handler is never removed, so every later load of that scene name runs build
			// again.
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (scene.name == sceneName)
				{
					build();
				}
			};
		}
	}
}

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
			string dataPath = Path.Combine(Path.GetTempPath(), "compubot-tests", Guid.NewGuid().ToString("N"));
			Engine.EchoLogs = false;
			Managers managers = Startup.Boot.Start(dataPath, firstScene);
			Assert.True(Engine.StepUntil(() => managers.IsInitialized, 10));
			Engine.Step(2);
			return managers;
		}

		// Builds a scene's objects when the engine loads the scene with that name, as the scene file would hold them.
		public static void OnSceneLoaded(string sceneName, Action build)
		{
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

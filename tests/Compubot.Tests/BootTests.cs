/*
 * Boots the game and checks that each public Managers field, read statically, is set, that there
 * are 17 child objects, that SplashScreen loads, and that three seconds raise no exceptions.
 */
using UnityEngine;
using Xunit;

namespace Compubot.Tests
{
	public class BootTests
	{
		[Fact]
		public void ManagersBootEveryManagerAndReloadTheOpenSceneThroughTheSceneManager()
		{
			Managers managers = TestGame.Boot();

			Assert.True(managers.IsInitialized);
			// The cast to UnityEngine.Object makes the check use Unity's null comparison, so a
			// destroyed object also counts as unset.
			Assert.All(typeof(Managers).GetFields(), field => Assert.True((Object)field.GetValue(null) != null, field.Name));
			Assert.Equal(17, managers.transform.childCount);
			Assert.Contains("Log: Loading scene: SplashScreen (LoadedScene)", Engine.Logs);
			Engine.RunSeconds(3);
			Assert.Empty(Engine.Exceptions);
		}
	}
}

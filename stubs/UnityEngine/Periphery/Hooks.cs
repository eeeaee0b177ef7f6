// Stand-in for UnityEngine (Unity 5.4): ties the periphery (triggers, static state) to the engine host loop. Not Unity's code.
namespace UnityEngine
{
	internal static class PeripheryHooks
	{
		static bool sInstalled;

		internal static void Install()
		{
			if (sInstalled) return;
			sInstalled = true;
			Engine.AfterFixedUpdate += Physics.SimulateTriggers;
			Engine.OnReset += ResetState;
		}

		static void ResetState()
		{
			Physics.ResetState();
			EventSystems.EventSystem.ResetCurrent();
			WebCamTexture.ResetDevice();
			RenderTexture.active = null;
		}
	}
}

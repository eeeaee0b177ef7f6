/*
 * Arbitrary data for a scene load, plus whether it loads as an overlay.
 */
namespace UnityLib
{
	public class SceneConfig
	{
		public object Data;
		public bool IsOverlay;
	}
}

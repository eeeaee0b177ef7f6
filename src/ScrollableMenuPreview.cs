/*
 * Runs only in the editor outside play mode, initializing the menu on this object and then, on
 * each editor update, rebuilding the items when their count drifts from the defaults and
 * refreshing the layout and camera.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScrollableMenuPreview : MonoBehaviour
{
	private ScrollableMenu mTargetMenu;

	void Start()
	{
		Debug.Log("Preview: " + mTargetMenu);
		if (Application.isPlaying)
		{
			return;
		}
		if (mTargetMenu == null)
		{
			mTargetMenu = gameObject.GetComponent<ScrollableMenu>();
		}
		if (mTargetMenu != null)
		{
			mTargetMenu.Initialize();
		}
	}

	void Update()
	{
		if (Application.isPlaying)
		{
			return;
		}
		if (mTargetMenu != null)
		{
			// The items are rebuilt only when the counts differ; otherwise the existing instances
			// are kept.
			if (!mTargetMenu.CheckItemCountMatchesDefault())
			{
				mTargetMenu.SetupMenuItems();
			}
			mTargetMenu.UpdateItemPositions();
			mTargetMenu.UpdateCameraAndViewport();
		}
	}
}

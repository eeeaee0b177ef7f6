/*
 * Exposes a cursor object and moves a grid layout transform among its siblings. Unity UI draws
 * later siblings on top, so the two methods put the grid above or below the other children.
 */
using UnityEngine;
using UnityEngine.UI;

public class MemoryPanel : MonoBehaviour {
	public GameObject CursorObject {
		get {
			return mCursorObject;
		}
	}

	[SerializeField]
	private Transform mGridLayout;

	[SerializeField]
	private GameObject mCursorObject;

	void Awake() {
		if (mGridLayout == null) {
			Debug.LogError ("Grid layout is not set");
		}
	}

	public void SetGridLayoutToFront() {
		if (mGridLayout != null) {
			mGridLayout.SetAsLastSibling ();
		}
	}

	public void SetGridLayoutToBack() {
		if (mGridLayout != null) {
			mGridLayout.SetAsFirstSibling ();
		}
	}
}

/*
 * Scales this object down while a touchable is pressed and restores the remembered scale on
 * release, listening to an assigned TouchableComponent or the first one found among its children.
 */
using UnityEngine;
using UnityLib;

public class ShrinkObjectOnTouch : MonoBehaviour {

	public TouchableComponent touchableToListenTo;
	public float scalePercent = 0.9f;
	public Vector3 originalScale = Vector3.zero;
	// Use this for initialization
	void Awake()
	{
		// A zero vector means no scale was set, so the current one is remembered; any nonzero
		// value set in the inspector is kept.
		if (originalScale == Vector3.zero)
		{
			originalScale = gameObject.transform.localScale;
		}

	}

	void Start () {
		if (touchableToListenTo == null)
		{
			touchableToListenTo = gameObject.GetComponentInChildren<TouchableComponent>();
		}
		touchableToListenTo.AddTouchDownListener(TouchDown);
		touchableToListenTo.AddTouchUpListener(TouchUp);
	}

	void OnDestroy()
	{
		touchableToListenTo.RemoveTouchDownListener(TouchDown);
		touchableToListenTo.RemoveTouchUpListener(TouchUp);
	}

	void TouchDown(TouchableComponent t)
	{
		gameObject.transform.localScale = originalScale * scalePercent;
	}

	void TouchUp(TouchableComponent t)
	{
		gameObject.transform.localScale = originalScale;
	}
}

/*
 * Keeps one linked GameObject and destroys the previous one when a new one replaces it.
 */
using UnityEngine;

public class PalPart : MonoBehaviour {

	public GameObject LinkedObject {
		get {
			return mLinkedObject;
		}
	}

	[SerializeField]
	private GameObject mLinkedObject;

	public void ReplaceObject(GameObject newObject) {
		if (mLinkedObject != null) {
			Destroy (mLinkedObject);
		}

		mLinkedObject = newObject;
	}
}

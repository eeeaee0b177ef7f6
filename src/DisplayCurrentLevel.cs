/*
 * At Start, shows the level manager's world-and-level label in a Text, defaulting to this object's
 * Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayCurrentLevel : MonoBehaviour {

	[SerializeField] private Text mText;

	void Start () {
		if (mText == null)
		{
			mText = GetComponent<Text>();
		}

		if (Managers.LevelManager != null)
		{
			mText.text = Managers.LevelManager.GetWorldAndLevelNumber();
		}
	}
}

/*
 * On SS.SceneManager's init check event, reloads the currently loaded scene through
 * Managers.Scene.
 */
using UnityLib;
using UnityEngine;

public class SceneManagerExtensions : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        SS.SceneManager.InitCheckEvent += OnInitCheck;
	}

	private static void OnInitCheck() {
        Managers.Scene.LoadScene(Application.loadedLevelName);
	}
}

using UnityEngine;
using UnityLib;

public class SceneButton : SimpleButton {
	public string TargetSceneName;
	
	public override void HandleTouchHit( TouchData tData ){

		// Sanity Check: Make sure an actual string
		if( TargetSceneName != null && TargetSceneName.Length > 0) {
		
			// Sanity Check: Make sure scene name is actually valid
			if( Application.CanStreamedLevelBeLoaded( TargetSceneName ) ) {
				Debug.Log( "Loading next scene: " + TargetSceneName );
				Application.LoadLevel( TargetSceneName );

			} else {
				Debug.LogError("Error: Target scene name does not exist: " + TargetSceneName );
			}
		} else {
			Debug.LogError("Error: Missing target scene name.");
		}
	}
}

using UnityEngine;

// This class is used to react to a trigger enter event and reload the current scene.
// Usefull when an experience has ended and we want to set the project back to its initial state.

public class ReloadCurrentSceneAction : BaseActionHolder {

    // Toggle whether we want to asyncronously load the satte in
    public bool asyncronous = false;

    // Toggle whether we want to load the scene additively rather than overtop
    public bool additive = false;

	/// <summary>
	/// Reloads by the loaded scene's name, so that scene must be loadable from the build.
	/// </summary>
	public override void ExecuteAction()
    {
        // #include perform an action block at the start of every action holder
        base.ExecuteAction();

        // Get the name of the current scene
        string startLevelName = Application.loadedLevelName;

        // Implement a deccent logic gate to handle all the combinations of loading a scene based on chosed toggles
        if(asyncronous)
        { 
            if(additive)
            {
                Application.LoadLevelAdditiveAsync( startLevelName );
            }
            else
            {
                Application.LoadLevelAsync( startLevelName );
            }
            
        }
        else
        {
            // A non-additive load replaces the scene and resets its objects. An additive one loads
            // a second copy beside the current one.
            if(additive)
            {
                Application.LoadLevelAdditive (startLevelName);
            }
            else
            {
                Application.LoadLevel (startLevelName);
            }
        }
	}
}

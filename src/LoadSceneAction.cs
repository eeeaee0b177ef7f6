/*
 * Loads a named scene when the action fires, picking one of four legacy Application load calls
 * from the additive and async flags. It runs the shared base action step first, rejects a null or
 * empty name, and checks the name can be loaded before calling any loader, logging an error
 * otherwise.
 */
using UnityEngine;

public class LoadSceneAction : BaseActionHolder {

	// The name of the scene to load.
	public string TargetSceneName;
	// Optional additive load.
	public bool isAdditive = false;
	// Optional background load.
	public bool isAsync = false;

    public override void ExecuteAction()
    {
        // #include perform an action block at the start of every action holder
        base.ExecuteAction();

        // Run scene load.
        if (TargetSceneName != null && TargetSceneName.Length > 0)
        {
            if (Application.CanStreamedLevelBeLoaded(TargetSceneName))
            {
                Debug.Log("Loading next scene: " + TargetSceneName);
                // For example, isAdditive true with isAsync false reaches LoadLevelAdditive, which
                // adds the scene's objects while keeping those already loaded.
                if (isAdditive)
                {
                    if (isAsync)
                    {
                        Application.LoadLevelAdditiveAsync(TargetSceneName);
                    }
                    else
                    {
                        Application.LoadLevelAdditive(TargetSceneName);
                    }
                }
                else
                {
                    if (isAsync)
                    {
                        Application.LoadLevelAsync(TargetSceneName);
                    }
                    else
                    {
                        Application.LoadLevel(TargetSceneName);
                    }
                }
            }
            else
            {
                Debug.LogError("Error: Target scene name does not exist: " + TargetSceneName);
            }
        }
        else
        {
            Debug.LogError("Error: Missing target scene name.");
        }
    }
}

using UnityEngine;

public class RunActionOnStartActionHolder : MonoBehaviour {

    // The holder we will be using to start the project on a trigger
    public BaseActionHolder actionToRun;

    // Use this for initialization
    void Start () {
        // Runs in Start, after every Awake has run, so the target holder is initialized.
        actionToRun.ExecuteAction();
    }
}

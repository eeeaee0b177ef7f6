using UnityEngine;

// Note: This class requires the Collider to be on the object with this component
public class TriggerAction : MonoBehaviour {

    // The holder we will be using to start the project on a trigger
    public BaseActionHolder actionToRun;
	
    // Trigger Detection
    // This method is in charge of looking at what overlapped with this objects collider to... see if an experience should be started.
    void OnTriggerEnter(Collider other)
    {
        // Fires for every entering collider without filtering, so each overlap reruns the action.
        actionToRun.ExecuteAction();
    }
}

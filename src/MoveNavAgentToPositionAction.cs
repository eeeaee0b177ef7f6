using UnityEngine;

// This action is used to get a Nav Agent, such as an agent that Idle, Walk, or Run
// to use the Nav Mesh Agent component to move to a target position on the nav mesh underneath it.
    // Note: The component must always be enabled or disabled using its' enabled flag in script, not by pushing it active & inactive in the editor
// Note: A nav mesh baked previously for the project using the current bone structure will be required.
// Note: Nav Mesh Surface doesn't have to cover the avatar, just be underneath it when it starts

public class MoveNavAgentToPositionAction : BaseActionHolder
{
    // the agent we will be using to move the model and to be set inactive at the conclusion of trigger
    public NavMeshAgent agentToMove;

    // the location we will go to
    public GameObject target;

    // If target is moving...
    public bool movingTarget = false;

    // the action to run after the agent reaches the target
    public BaseActionHolder endAction;

    // whether the agent is currently walking to the target
    bool isWalking = false;
    // Threshold of when within a certain distance of the target is good enough to be complete
    public float targetCutoff = 0.25f;

    public override void ExecuteAction()
    {
        // #include perform an action block at the start of every action holder
        base.ExecuteAction();

        isWalking = true;
        agentToMove.enabled = true;
        // The destination is read once here; later movement of the target does not change the
        // path.
        agentToMove.SetDestination(target.transform.position);
    }

    void EndWalk()
    {
        // Stop halts path following, and Warp then snaps the agent onto the target. It ends
        // exactly there even if stopped up to targetCutoff (0.25 by default) away.
        agentToMove.Stop();
        isWalking = false;

        // Use the target's exact position on ending the walk
        agentToMove.Warp(target.transform.position);

        // isWalking is already false here, so endAction may start a new walk without Update ending
        // it at once.
        if(endAction != null)
        {
            endAction.ExecuteAction();
        }
    }

    // Evaluate if the agent has reached the target, and if so, end the walk
    public void Update()
    {
        // Evaluate if agent is still walking
        if(isWalking == true)
        {
            // Any of three ends the walk: remaining path within the cutoff, straight-line distance
            // within the cutoff, or a stale path.
            if (agentToMove.remainingDistance <= targetCutoff || Vector3.Distance(agentToMove.transform.position, target.transform.position) <= targetCutoff || agentToMove.isPathStale)
            {
                EndWalk();
            }
        }
    }
}

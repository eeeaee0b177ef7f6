/*
 * Plays a block mesh's actions in step with the level: the optional start action once in Start,
 * the main action at most once per activation cycle, and the reset action on each reset after
 * Start. The mHasMainActionPlayed flag ties Activate to Reset, so repeated activations replay
 * nothing until a reset clears it.
 */
using UnityEngine;
using UnityLib;

public class LevelBlockMeshActionPlayer : LevelBlockMesh
{
    [SerializeField]
    private BaseActionHolder mStartAction;

    [SerializeField]
    private BaseActionHolder mMainAction;

    private bool mHasMainActionPlayed = false;

    [SerializeField]
    private BaseActionHolder mResetAction;

    private bool mHasStarted = false;

    protected override void Awake()
    {
        if (mMainAction == null)
        {
            Debug.LogError("Main Action is not set");
        }

        if (mResetAction == null)
        {
            Debug.LogError("Reset Action is not set");
        }
    }

    protected override void Start()
    {

        if (mStartAction != null)
        {
            mStartAction.ExecuteAction();
        }

        mHasStarted = true;

    }

    public override void Reset()
    {
        // Resets before Start are ignored. LevelBlock.ReplaceBlockMesh calls Reset right after it
        // instantiates a mesh, and that call returns here.
        if (!mHasStarted)
        {
            return;
        }

        base.Reset();

        // If a reset action was set, play it
        if (mResetAction != null)
        {
            mResetAction.ExecuteAction();
        }

        mHasMainActionPlayed = false;
    }

    public override void Activate()
    {
        if (!mHasStarted)
        {
            return;
        }

        base.Activate();

        if (mHasMainActionPlayed)
        {
            return;
        }

        mHasMainActionPlayed = true;

        // If the main action was set, play it once
        if (mMainAction != null)
        {
            mMainAction.ExecuteAction();
        }
    }

}

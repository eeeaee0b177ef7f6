using System;
using System.Collections;
using UnityEngine;

public abstract class CoroutineActionHolder : BaseActionHolder
{
    // Whether we should wait for this to finish to run the next action or not.
	public bool Wait = true;

    public override void ExecuteAction()
    {
        base.ExecuteAction();
        // Started without a callback, so completion is not reported to anyone.
        StartCoroutine(ExecuteActionCoroutine());
    }

    public virtual void ExecuteAction(Action actionFinishedCallback)
    {
        base.ExecuteAction();
        StartCoroutine(ExecuteActionCoroutine(actionFinishedCallback));
    }

	/// <summary>
	/// The default body finishes at once: it calls the callback synchronously, if given, and ends.
	/// Overrides must call it themselves when done.
	/// </summary>
	public virtual IEnumerator ExecuteActionCoroutine(Action actionFinishedCallback = null)
	{
        if (actionFinishedCallback != null)
        {
            actionFinishedCallback();
        }
        yield break;
    }
}

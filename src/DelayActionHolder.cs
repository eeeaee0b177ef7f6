using System.Collections;
using UnityEngine;

// This class is to be used when an action needs to be run on a delay after triggering
public class DelayActionHolder : BaseActionHolder
{
    public BaseActionHolder actionToRun;
    public float delayTime;

    public override void ExecuteAction()
    {
        base.ExecuteAction();
        StartCoroutine(RunAction());
    }

    public IEnumerator RunAction()
    {
        // delayTime is in scaled game seconds. If actionToRun is null, the delay simply ends with
        // nothing run.
        yield return new WaitForSeconds(delayTime);
        if(actionToRun != null)
        {
            actionToRun.ExecuteAction();
        }
    }
}

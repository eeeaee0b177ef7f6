using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// This class contains a set of actions that can be executed sequentially (ala playing back audio files, running animations, etc).
// There's also an option to play them back in a loop, or to stop on the last action.

public class MultiRunCoroutineActionHolder : CoroutineActionHolder
{
    public BaseActionHolder[] ActionsToRun;
    public bool Loop;

    public override void ExecuteAction()
    {
        StartCoroutine(ExecuteActionCoroutine());
    }

    public override void ExecuteAction(Action actionFinishedCallback)
    {
        StartCoroutine(ExecuteActionCoroutine(actionFinishedCallback));
    }

    public override IEnumerator ExecuteActionCoroutine(Action actionFinishedCallback = null)
    {
        do
        {
            foreach (BaseActionHolder action in ActionsToRun)
            {
                // A coroutine child is awaited only when this holder's Wait and the child's Wait
                // are both true. If the child's Wait is false, it starts and the sequence moves
                // on. If this holder's Wait is false, children run through ExecuteAction without
                // waiting.
                if ((action is CoroutineActionHolder) && Wait)
                {
                    var coroutineAction = action as CoroutineActionHolder;
                    if (!coroutineAction.Wait)
                        StartCoroutine(coroutineAction.ExecuteActionCoroutine());
                    else
                        yield return StartCoroutine(coroutineAction.ExecuteActionCoroutine());
                    
                }
                else
                {
                    action.ExecuteAction();
                }
            }
            // Yielding one frame between passes keeps a loop with no waiting children from
            // freezing the frame.
            if (Loop)
                yield return null;
        }
        while (Loop);

        // Reached only when Loop is false; a looping sequence never calls back.
        if (actionFinishedCallback != null)
        {
            actionFinishedCallback();
        }
    }
}

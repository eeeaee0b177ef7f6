/*
 * Robot animator variant that picks between two victory animations and plays a random footstep
 * sound on request.
 */
using UnityEngine;
using System.Collections.Generic;


public class PalRobotAnimatorController : PalAnimatorController
{
    [SerializeField]
    private List<PlayAudioClipActionHolder> mWalkStepSounds;

    public override void PlayVictoryAnimation()
    {
        DefaultAnimationFunction();
        // Integer Random.Range excludes the upper bound, so 0 is one of ten values: "Victory"
        // plays one time in ten and "Victory2" otherwise.
        int rand = Random.Range(0, 10);
        if (rand == 0)
        {
            mAnimator.SetTrigger("Victory");
        }
        else
        {
            mAnimator.SetTrigger("Victory2");
        }

        if (mSounds.mVictorySound != null)
        {
            mSounds.mVictorySound.ExecuteAction();
        }

        if (mVictoryParticleObj != null)
            mVictoryParticleObj.SetActive(true);
    }

    public void PlayWalkSound()
    {
        // Requires at least one entry in mWalkStepSounds.
        int rand = Random.Range(0, mWalkStepSounds.Count);
        mWalkStepSounds[rand].ExecuteAction();
    }
}

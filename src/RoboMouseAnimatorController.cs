/*
 * Plays a walking audio source while the walk animation runs and stops it whenever the default
 * animation state is applied.
 */
using UnityEngine;

public class RoboMouseAnimatorController : PalAnimatorController
{
    [SerializeField]
    private AudioSource mWalkingSource;

    public override void DefaultAnimationFunction()
    {
        base.DefaultAnimationFunction();
        mWalkingSource.Stop();
    }

    public override void PlayWalkAnimation()
    {
        base.PlayWalkAnimation();
        mWalkingSource.Play();
    }
}

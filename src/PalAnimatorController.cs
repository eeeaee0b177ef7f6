/*
 * Drives a robot model's Animator through named triggers, one public Play method per action. Each
 * Play method first calls DefaultAnimationFunction, which turns off the victory particle object
 * left on by an earlier victory. Update polls layer 0 every frame; when a "Victory" or "Victory2"
 * state reaches the end of its clip, it tells the registered listeners once for each stay in that
 * state. PlayIdleAnimation refuses to interrupt a victory still in progress, and subclasses change
 * behavior by overriding the virtual methods.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class PalAnimatorController : MonoBehaviour
{
    [System.Serializable]
    public class PalSounds
    {
        public PlayAudioClipActionHolder mVictorySound;
    }

    [SerializeField]
    protected Animator mAnimator;
    [SerializeField]
    protected PalSounds mSounds = new PalSounds();
    [SerializeField]
    protected GameObject mVictoryParticleObj;
    [SerializeField]
    private bool mHasDeathAnimation = false;

    /// <summary>
    /// Cleared on every frame spent outside a victory state, so each new victory fires the
    /// listeners again.
    /// </summary>
    private bool mVictoryAnimationFinished;

    protected event System.Action victoryAnimationFinished;

    /// <summary>
    /// An override that skips base.Awake leaves mAnimator null unless it was serialized, and Update
    /// would then throw.
    /// </summary>
    protected virtual void Awake()
    {
        if (mAnimator == null)
        {
            mAnimator = GetComponent<Animator>();
        }
    }

    // Watches the animator: a victory state that has played to its end fires the listeners once
    void Update()
    {
        AnimatorStateInfo stateInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
        if (!IsVictoryState(stateInfo))
        {
            mVictoryAnimationFinished = false;
            return;
        }

        // normalizedTime counts whole clip lengths, so 1 means the clip has played through once. A
        // looping clip goes past 1 but fires only once, because of the flag.
        if (!mVictoryAnimationFinished && stateInfo.normalizedTime >= 1f)
        {
            mVictoryAnimationFinished = true;
            DispatchVictoryAnimationFinished();
        }
    }

    bool IsVictoryState(AnimatorStateInfo stateInfo)
    {
        return stateInfo.IsName("Victory") || stateInfo.IsName("Victory2");
    }

    // Stops what the previous animation started before another one plays
    public virtual void DefaultAnimationFunction()
    {
        if (mVictoryParticleObj != null)
            mVictoryParticleObj.SetActive(false);
    }

    // constantMood: stay in the plain idle instead of the idle mood variations
    public virtual void PlayIdleAnimation(bool constantMood = true)
    {
        // A victory animation plays to its end before the robot idles again
        AnimatorStateInfo stateInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
        // Example: at normalizedTime 0.6 in Victory the call returns without setting the Idle
        // trigger; at 1.0 or later, idling goes ahead.
        if (IsVictoryState(stateInfo) && stateInfo.normalizedTime < 1f)
        {
            return;
        }

        DefaultAnimationFunction();
        mAnimator.SetBool("ConstantMood", constantMood);
        mAnimator.SetTrigger("Idle");
    }

    public virtual void PlayWalkAnimation()
    {
        DefaultAnimationFunction();
        mAnimator.SetTrigger("Walk");
    }

    public virtual void PlayJumpAnimation()
    {
        DefaultAnimationFunction();
        mAnimator.SetTrigger("Jump");
    }

    public virtual void PlayTurnLeftAnimation()
    {
        DefaultAnimationFunction();
        mAnimator.SetTrigger("TurnLeft");
    }

    public virtual void PlayTurnRightAnimation()
    {
        DefaultAnimationFunction();
        mAnimator.SetTrigger("TurnRight");
    }

    public virtual void PlayActivateAnimation()
    {
        DefaultAnimationFunction();
        mAnimator.SetTrigger("Activate");
    }

    public virtual void PlayVictoryAnimation()
    {
        DefaultAnimationFunction();
        mAnimator.SetTrigger("Victory");

        // The victory sound is optional and runs through its action holder, which may delay it by
        // its own Delay.
        if (mSounds.mVictorySound != null)
        {
            mSounds.mVictorySound.ExecuteAction();
        }

        // Turned off again by the next Play call, through DefaultAnimationFunction.
        if (mVictoryParticleObj != null)
            mVictoryParticleObj.SetActive(true);
    }

    // Returns true when the model has a death animation to wait for
    public virtual bool PlayDeathAnimation()
    {
        // Returning false tells the caller there is nothing to wait for, and no trigger is set.
        if (!mHasDeathAnimation)
        {
            return false;
        }

        DefaultAnimationFunction();
        mAnimator.SetTrigger("Death");
        return true;
    }

    #region Event Dispatchers

    public void RegisterVictoryAnimationFinishedListener(System.Action listener)
    {
        // Listeners stay registered for the life of the component and run each time a victory
        // ends.
        victoryAnimationFinished += listener;
    }
    protected void DispatchVictoryAnimationFinished()
    {
        if (victoryAnimationFinished != null)
            victoryAnimationFinished();
    }

    #endregion
}

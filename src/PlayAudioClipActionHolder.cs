/*
 * Plays mClipToPlay on Managers.AudioSource in the pool named by mPoolId, using mConfiguration.
 * The clip plays at once, or, when mDelay is above zero, from a coroutine after that many seconds.
 */
using System.Collections;
using UnityEngine;
using UnityLib;

public class PlayAudioClipActionHolder : BaseActionHolder
{
    [SerializeField] private AudioClip mClipToPlay;
    [SerializeField] private AudioPools mPoolId = AudioPools.SFX;
    [SerializeField] private float mDelay = 0.0f;
    [SerializeField] private AudioSourceManager.Configuration mConfiguration = new AudioSourceManager.Configuration();

    public AudioClip ClipToPlay
    {
        get { return mClipToPlay; }
        set { mClipToPlay = value; }
    }

    public AudioPools PoolId
    {
        get { return mPoolId; }
        set { mPoolId = value; }
    }

    public float Delay
    {
        get { return mDelay; }
    }

    public override void ExecuteAction()
    {
        base.ExecuteAction();

        // A delay of zero or less plays within this same call.
        if (mDelay > 0.0f)
        {
            StartCoroutine(PlayDelayedCoroutine());
            return;
        }
        Play();
    }

    IEnumerator PlayDelayedCoroutine()
    {
        yield return new WaitForSeconds(mDelay);
        Play();
    }

    void Play()
    {
        // The pool is passed as the enum's name; for example, AudioPools.SFX becomes "SFX".
        Managers.AudioSource.Play(mPoolId.ToString(), mClipToPlay, mConfiguration);
    }
}

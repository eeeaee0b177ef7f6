/*
 * Scales game time by a ratio that pause and resume switch between zero and a saved value,
 * notifying listeners on every change. Update and WaitForTime both advance by frame time
 * multiplied by the current ratio.
 */
using System;
using System.Collections;
using UnityEngine;

public class TimeManager : MonoBehaviour
{
	// Fast = 3x speed Normal Speed = 1x speed

	public const float NormalSpeed = 1.0f;
	public const float FastSpeed = 3.0f;
	public const float FastestSpeed = 9.0f;


	[SerializeField] private float mCurTimeRatio = 1.0f;

	private float mSavedTimeRatio = 1.0f;
    /// <summary>
    /// Grows by scaled time each frame and is never reset here.
    /// </summary>
    public float mBufferTimer = 0.0f;
    [SerializeField] private float mCommandBufferTime = 0.05f;
    protected event System.Action onTimeChange;

	void Start () {
	}
    void OnDestroy() {
    }

    void Update() {
        // Accummulate buffer
        
        mBufferTimer += Time.deltaTime * mCurTimeRatio;
    }

	// Set Speed for game (Normal and Fast)
    
	public void SetTimeRatio(float timeRatio, bool analytics = true, bool saveTimeRatio = true)
	{
        // A ratio of 3 sends the event Time_Ratio_Set_To_3.00.
        if (analytics)
            SA.Analytics.Google.Manager.Client.SendEventHit("CompubotPlus", "Time_Ratio_Set_To_" + timeRatio.ToString("0.00"), "", -1, false);

		mCurTimeRatio = timeRatio;
        if (saveTimeRatio) {
		    mSavedTimeRatio = mCurTimeRatio;
        }
        DispatchOnTimeChangeFinished();
	}

	// Get the current speed.
	public float GetTimeRatio()
	{
		return mCurTimeRatio;
	}

	// Used to halt robot
	public void PauseTime()
	{
        // Only a nonzero ratio is saved, so pausing twice still resumes at the earlier speed.
        if (mCurTimeRatio != 0)
            mSavedTimeRatio = mCurTimeRatio;
		SetTimeRatio(0,false,false);
    }
	
	public void ResumeTime()
	{
        // Resuming also re-saves the restored ratio and sends no analytics.
        SetTimeRatio(mSavedTimeRatio,false);
    }

	public IEnumerator WaitForTime(float duration)
	{
		float timer = 0.0f;
		while(timer < duration)
		{
			// Duration is in scaled seconds: 1.5 at FastSpeed ends after about 0.5 real seconds,
			// and it never ends while paused.
			timer += Time.deltaTime * mCurTimeRatio;
			yield return new WaitForEndOfFrame();
		}
	}

	// Not Used.
	private void ResetTimeRatio()
	{
		mCurTimeRatio = 1.0f;
	}

    public void RegisterOnTimeChangeListener(Action listener) {
        onTimeChange += listener;
    }

    public void UnregisterOnTimeChangeListener(Action listener) {
        onTimeChange -= listener;
    }

    protected void DispatchOnTimeChangeFinished() {
        if (onTimeChange == null) {
            return;
        }
        onTimeChange();
    }

}

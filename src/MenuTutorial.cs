/*
 * Plays a sequence of tutorial entries from a MenuTutorialList. Each entry starts its audio, shows
 * its text, optional image and extra actions, and lasts for its clip or specified length plus the
 * audio delay. StartTutorialCoroutine repeats PlayNextTutorial until the index passes the end of
 * the list. It then runs the list's final action, hides the text background and calls the
 * callback. Pause, skip and stop share the index, timer and flags with the running coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityLib;
using System;

public class MenuTutorial : MonoBehaviour
{
	[SerializeField] private Image mTextBG;
	[SerializeField] private Text mText;
	[SerializeField] private MenuTutorialList mTutorialList;

	[SerializeField] private bool mCanSkipTutorial = false;

	int mCurrentTutorialNumber = 0;

	bool mPlayingTutorial = false;
	bool mIsPaused = false;
	MenuTutorialEntry mCurrentTutorial;

	float timer = 0.0f;

	/// <summary>
	/// Ignored while a tutorial is playing; otherwise restarts from the first entry.
	/// </summary>
	public void StartTutorial(System.Action loadCompleteCallback = null)
	{
		if(mPlayingTutorial)
		{
			return;
		}

		mIsPaused = false;
		mPlayingTutorial = true;
		mCurrentTutorialNumber = 0;
		StartCoroutine(StartTutorialCoroutine(loadCompleteCallback));
	}

	IEnumerator StartTutorialCoroutine(System.Action loadCompleteCallback = null)
	{
		mTextBG.gameObject.SetActive(true);

		while(mCurrentTutorialNumber < mTutorialList.TutorialList.Count)
		{
			yield return StartCoroutine(PlayNextTutorial());
		}

		mCurrentTutorial = null;

		if(mTutorialList.FinalAction != null )
		{
			mTutorialList.FinalAction.ExecuteAction();
		}

		mTextBG.gameObject.SetActive(false);

		mPlayingTutorial = false;

		if(loadCompleteCallback != null)
		{
			loadCompleteCallback();
		}
	}

	IEnumerator PlayNextTutorial()
	{
		if(mCurrentTutorialNumber >= mTutorialList.TutorialList.Count)
		{
			yield break;
		}

		MenuTutorialEntry currentTutorial = mTutorialList.TutorialList[mCurrentTutorialNumber];
		mCurrentTutorial = currentTutorial;

		currentTutorial.audioClipActionHolder.ExecuteAction();

		// The literal two characters "/n" in entry text become real line breaks.
		mText.text = currentTutorial.textToDisplay.Replace("/n", Environment.NewLine);

		foreach( BaseActionHolder actionHolder in currentTutorial.extraActionsList )
		{
			if( actionHolder != null )
			{
				actionHolder.ExecuteAction();
			}
		}

		// The clip length is replaced by specifiedLength when that is above zero, and the audio
		// Delay is then added. A 4 s clip with a 0.5 s delay waits 4.5 s of unpaused time;
		// specifiedLength 6 makes it 6.5 s.
		float audioLength = currentTutorial.audioClipActionHolder.ClipToPlay.length;

		if(currentTutorial.specifiedLength > 0.0f)
		{
			audioLength = currentTutorial.specifiedLength;
		}

		if( currentTutorial.optionalImage != null )
		{
			currentTutorial.optionalImage.gameObject.SetActive(true);
		}

		bool skipEnd = false;
		timer = 0.0f;
		// The timer advances only while not paused. A skip advances the index once and ends the
		// loop, so the step below does not advance it again.
		while(timer < audioLength + currentTutorial.audioClipActionHolder.Delay && skipEnd == false)
		{
			if( mIsPaused == false )
			{
				timer += Time.deltaTime;
			}

			if(mIsSkipping)
			{
				if( currentTutorial.optionalImage != null )
				{
					currentTutorial.optionalImage.gameObject.SetActive(false);
				}

				mCurrentTutorialNumber++;

				mIsSkipping = false;
				skipEnd = true;
				yield return null;
			}

			yield return new WaitForEndOfFrame();
		}

		if(skipEnd == false)
		{
			if( currentTutorial.optionalImage != null )
			{
				currentTutorial.optionalImage.gameObject.SetActive(false);
			}

			mCurrentTutorialNumber++;
		}
	}

	public void PauseTutorial(bool paused)
	{
		mIsPaused = paused;

		if(mCurrentTutorial != null)
		{
			Managers.AudioSource.PauseClip(mCurrentTutorial.audioClipActionHolder.ClipToPlay.name, paused);
		}
	}

	/// <summary>
	/// Stopping every coroutine here also ends the running sequence before its final action and
	/// callback.
	/// </summary>
	public void StopTutorial()
	{
		PauseTutorial(true);
		StopAllCoroutines();
		mCurrentTutorial = null;

		if( mTextBG != null )
		{
			mTextBG.gameObject.SetActive(false);
		}

		mPlayingTutorial = false;
	}

	bool mIsSkipping = false;

	/// <summary>
	/// Only raises a flag, which PlayNextTutorial handles on its next loop pass. Ignored when no
	/// entry is current or skipping is disabled.
	/// </summary>
	public void SkipCurrentTutorial()
	{
		if(mCurrentTutorial == null)
		{
			return;
		}

		if(mCanSkipTutorial == false)
		{
			return;
		}

		Managers.AudioSource.PauseClip(mCurrentTutorial.audioClipActionHolder.ClipToPlay.name, true);

		if( mCurrentTutorial.optionalImage != null )
		{
			mCurrentTutorial.optionalImage.gameObject.SetActive(false);
		}

		mIsSkipping = true;
	}

	/// <summary>
	/// Falls back to the first MenuTutorialList found in the scene when none is assigned.
	/// </summary>
	void Start()
	{
		if(mTutorialList == null)
		{
			mTutorialList = FindObjectOfType<MenuTutorialList>();
		}

		if(mTutorialList == null)
		{
			Debug.LogError("Could not find a MenuTutorialList object in the scene");
		}

		mTextBG.gameObject.SetActive(false);

		if(mTutorialList != null && mTutorialList.StartAutomatically)
		{
			StartTutorial();
		}
	}

	void OnDisable()
	{
		mTextBG.gameObject.SetActive(false);
	}


	void Update()
	{   	
		if(isActiveAndEnabled == false)
		{
			return;
		}

		if(Input.GetMouseButtonDown(0))
		{
			SkipCurrentTutorial();
		}
	}
}

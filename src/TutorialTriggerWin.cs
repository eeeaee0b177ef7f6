/*
 * A tutorial step that always ends itself after mTime seconds of unpaused time counted from
 * BeginTutorial. It does not check whether the step is still active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialTriggerWin : TutorialType
{
  [SerializeField]
  float mTime = 0;
  float mCurrentTimer = 0;

  CompubotGameMaster mCompubotGameMaster = null;

  void Start()
  {
    mTutorialType = TutorialTypes.TUTORIAL_TRIGGER_WIN;
  }
  
  public override void InSceneSetup()
  {
    base.InSceneSetup();
  }  

  public void Initialize(float time)
  {
    mTime = time;
  }

  public override void BeginTutorial()
  {
    base.BeginTutorial();
    // Stopping earlier coroutines makes a repeated BeginTutorial restart the timer instead of
    // running two.
    StopAllCoroutines();
    StartCoroutine(StartTimer());
  }

  IEnumerator StartTimer()
  {
    bool performEndTrigger = true;

    float time = 0f;
    while (time < mTime)
    {
      if (mIsPaused == false)
      {
        time += Time.deltaTime;
      }
      yield return new WaitForEndOfFrame();
    }

    // If the step was cancelled meanwhile, EndTutorial only hides the highlights and arrows; no
    // finish listeners are notified.
    EndTutorial();
  }
}

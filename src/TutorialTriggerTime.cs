/*
 * A tutorial step that ends itself after mTime seconds of unpaused time counted from
 * BeginTutorial. If the step is deactivated first, the timer stops without ending it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialTriggerTime : TutorialType
{
  [SerializeField]
  float mTime = 0;
  float mCurrentTimer = 0;

  void Start()
  {
    mTutorialType = TutorialTypes.TUTORIAL_TRIGGER_TIME;
  }

  public void Initialize(float time)
  {
    mTime = time;
  }

  public override void BeginTutorial()
  {
    base.BeginTutorial();
    StartCoroutine(StartTimer());
  }

  IEnumerator StartTimer()
  {
    bool performEndTrigger = true;

    float time = 0f;
    while (time < mTime && performEndTrigger)
    {
      if (mActivated == false)
      {
        performEndTrigger = false;
        break;
      }

      if (mIsPaused == false)
      {
        // Example: mTime 3 with a 1 s pause partway through ends about 4 s of real time after the
        // start.
        time += Time.deltaTime;
      }

      yield return new WaitForEndOfFrame();
    }

    if (performEndTrigger)
    {
      EndTutorial();
    }
  }
}

/*
 * A tutorial step that starts when the game master reports a lose condition. It ends itself after
 * mTime seconds of unpaused time. If the step is deactivated before then, the timer stops without
 * ending it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialTriggerLose : TutorialType
{
  [SerializeField]
  float mTime = 0;
  float mCurrentTimer = 0;

  CompubotGameMaster mCompubotGameMaster = null;

  void Start()
  {
    mTutorialType = TutorialTypes.TUTORIAL_TRIGGER_LOSE;

    // The game master is found in Start and unsubscribed from in OnDestroy.
    mCompubotGameMaster = FindObjectOfType<CompubotGameMaster>();
    if (mCompubotGameMaster != null)
    {
      mCompubotGameMaster.RegisterLoseConditionListener(this.BeginTutorial);
    }
    else
    {
      Debug.LogError("Compubot Game Master is not set");
    }
  }

  public override void InSceneSetup()
  {
    base.InSceneSetup();
  }

  override protected void OnDestroy()
  {
    base.OnDestroy();

    if (mCompubotGameMaster != null)
    {
      mCompubotGameMaster.UnregisterLoseConditionListener(this.BeginTutorial);
    }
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
    // Time builds up only while unpaused, one frame at a time. With mTime 0 the loop is skipped,
    // and EndTutorial runs inside BeginTutorial, before the coroutine first yields.
    while (time < mTime)
    {
      if (mActivated == false)
      {
        // CancelTutorial clears mActivated, so a cancelled step never reaches EndTutorial.
        performEndTrigger = false;
        break;
      }

      if (mIsPaused == false)
      {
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

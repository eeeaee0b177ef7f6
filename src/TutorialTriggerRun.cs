/*
 * A tutorial step that ends when the run-commands button is pushed. InSceneSetup or Initialize
 * subscribes to the game master's button event. BeginTutorial re-subscribes. The handler ignores
 * presses while the step is inactive; otherwise it ends the tutorial and unsubscribes.
 */
using UnityEngine;

public class TutorialTriggerRun : TutorialType
{
  [SerializeField]
  CompubotGameMaster mCompubotGameMaster;

  void Start()
  {
    mTutorialType = TutorialTypes.TUTORIAL_TRIGGER_RUN_BUTTON;
  }

  override protected void OnDestroy()
  {
    base.OnDestroy();

    if (mCompubotGameMaster != null)
    {
      mCompubotGameMaster.UnregisterPushedCommandButtonListener(this.PushedRunCommandsButton);
    }
  }

  public override void InSceneSetup()
  {
    base.InSceneSetup();

    mCompubotGameMaster = FindObjectOfType<CompubotGameMaster>();
    Initialize(mCompubotGameMaster);
  }

  public void Initialize(CompubotGameMaster gameMaster)
  {
    mCompubotGameMaster = gameMaster;

    if (mCompubotGameMaster != null)
    {
      mCompubotGameMaster.RegisterPushedCommandButtonListener(this.PushedRunCommandsButton);
    }
    else
    {
      Debug.LogError("Compubot Game Master is not set");
    }
  }

  public override void BeginTutorial()
  {
    base.BeginTutorial();
    // Removing the handler before Initialize adds it again keeps a single subscription. Otherwise
    // EndTutorial would run once per extra copy.
    mCompubotGameMaster.UnregisterPushedCommandButtonListener(this.PushedRunCommandsButton);
    Initialize(mCompubotGameMaster);
  }

  void PushedRunCommandsButton()
  {
    // Presses before BeginTutorial are ignored but leave the subscription in place.
    if (mActivated == false)
    {
      return;
    }

    EndTutorial();

    if (mCompubotGameMaster != null)
    {
      mCompubotGameMaster.UnregisterPushedCommandButtonListener(this.PushedRunCommandsButton);
    }
  }
}

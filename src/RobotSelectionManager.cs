/*
 * Switches the character shown on the robot selection screen between the chosen robot and the
 * RoboMouse, with a lower and raise animation around each swap. Selections come in through the
 * listener registered with mRobotListGenerator. ShowRoboMouseCoroutine and ChangeRobotCoroutine
 * both clear mCanChangeRobots at the start and set it again at the end, so only one transition
 * runs at a time. Deleting a robot removes it from the list and from file, then rebuilds the
 * buttons after the end of the frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RobotSelectionManager : MonoBehaviour 
{
  [SerializeField]
  CompubotRobotListGenerator mRobotListGenerator;
  [SerializeField]
  RobotPartReplacer mCurrentCharacter = null;
  [SerializeField]
  GameObject mRoboMouse;
  [SerializeField]
  GameObject mDeleteRobotHUD;
  [SerializeField]
  BaseActionHolder mMoveActionInitial = null;
  [SerializeField]
  BaseActionHolder mMoveActionFinal = null;

  /// <summary>
  /// Cleared for the whole of a transition coroutine; while false, ShowRoboMouse does nothing and
  /// ChangeRobot undoes the selection instead of starting a change.
  /// </summary>
  bool mCanChangeRobots = true;
  // Current robot while a change runs; a button pressed meanwhile is ignored and must not replace it
  string mCurrentRobotName;

  void Start()
  {
    mDeleteRobotHUD.gameObject.SetActive(false);
    // Subscribed in Start and removed in OnDestroy, so the generator never holds a handler for a
    // destroyed manager.
    mRobotListGenerator.RegisterRobotSelectedListener(this.ChangeRobot);
  }

  void OnDestroy()
  {
    mRobotListGenerator.UnregisterRobotSelectedListener(this.ChangeRobot);
  }

  public void RegenerateButtons()
  {
    mRobotListGenerator.RegenerateAllButtons();
  }

  public void ShowRoboMouse()
  {
    // Showing the RoboMouse again while it is already shown would replay the animation for
    // nothing.
    if (Managers.SelectedRobot.IsUsingRoboMouse)
    {
      return;
    }

    if (!mCanChangeRobots)
    {
      return;
    }
    // Stored so that ChangeRobot can restore this name if a robot button is pressed during the
    // transition.
    mCurrentRobotName = Managers.RobotFileLoader.CurrentRobotName;
    StartCoroutine(ShowRoboMouseCoroutine());
  }

  IEnumerator ShowRoboMouseCoroutine()
  {
    // Timing: 0.5 s after the lower action (only if one is set), 0.1 s after the swap, and 0.5 s
    // at the end in every case. That is 1.1 s with both actions set and 0.6 s without a lower
    // action.
    mCanChangeRobots = false;

    // The flag is set before any waiting, so ShowDeleteRobotHUD and DeleteRobot are refused from
    // this point on.
    Managers.SelectedRobot.SetIsUsingRoboMouse(true);

    // Lower the characters
    if (mMoveActionInitial != null)
    {
      mMoveActionInitial.ExecuteAction();
      yield return new WaitForSeconds(0.5f);
    }

    mRoboMouse.gameObject.SetActive(true);

    mCurrentCharacter.gameObject.SetActive(false);

    yield return new WaitForSeconds(0.1f);

    // Raise the characters
    if (mMoveActionFinal != null)
    {
      mMoveActionFinal.ExecuteAction();
    }
    yield return new WaitForSeconds(0.5f);

    mCanChangeRobots = true;
  }

  public void ShowRobot()
  {
    mRoboMouse.gameObject.SetActive(false);
    mCurrentCharacter.gameObject.SetActive(true);
  }

  public void ShowDeleteRobotHUD(bool show)
  {
    if (Managers.SelectedRobot.IsUsingRoboMouse)
    {
      return;
    }

    mDeleteRobotHUD.gameObject.SetActive(show);
  }

  public void DeleteRobot()
  {
    if (Managers.SelectedRobot.IsUsingRoboMouse)
    {
      return;
    }

    StartCoroutine(DeleteRobotCoroutine());
  }

  IEnumerator DeleteRobotCoroutine()
  {
    mCurrentCharacter.gameObject.SetActive(false);

    // Delete the robot from the list and from file
    mRobotListGenerator.RemoveRobotFromList();
    Managers.RobotFileLoader.DeleteRobot(Managers.RobotFileLoader.CurrentRobotName);

    // The buttons are rebuilt only after the end of the frame in which the robot was removed from
    // the list and deleted from file.
    yield return new WaitForEndOfFrame();
    this.RegenerateButtons();
  }

  public void ReplaceCurrentRobotParts()
  {
    mCurrentCharacter.ReplacePartsFromText(Managers.RobotFileLoader.GetCurrentRobotData(), true);
  }
  
  void ChangeRobot(string robotName)
  {
    if (!mCanChangeRobots)
    {
      // A button's SelectRobot writes CurrentRobotName before this handler runs, so the stored
      // name is written back to keep the loader on the robot that is still shown.
      Managers.RobotFileLoader.CurrentRobotName = mCurrentRobotName;
      return;
    }

    mCurrentRobotName = robotName;
    StartCoroutine(ChangeRobotCoroutine(robotName));
  }

  IEnumerator ChangeRobotCoroutine(string robotName)
  {
    // Cleared first, so the RoboMouse guards in ShowRoboMouse, ShowDeleteRobotHUD and DeleteRobot
    // pass again once this change is under way.
    Managers.SelectedRobot.SetIsUsingRoboMouse(false);

    mCanChangeRobots = false;

    // Lower the characters
    if (mMoveActionInitial != null)
    {
      mMoveActionInitial.ExecuteAction();
      yield return new WaitForSeconds(0.5f);
    }

    mRoboMouse.gameObject.SetActive(false);
    mCurrentCharacter.gameObject.SetActive(true);
    // Parts come from the data of the robot name passed in, not from the loader's current robot.
    mCurrentCharacter.ReplacePartsFromText(Managers.RobotFileLoader.GetRobotData(robotName), true);
    yield return new WaitForSeconds(0.1f);

    // Raise the characters
    if (mMoveActionFinal != null)
    {
      mMoveActionFinal.ExecuteAction();
    }
    yield return new WaitForSeconds(0.5f);

    mCanChangeRobots = true;
  }
}

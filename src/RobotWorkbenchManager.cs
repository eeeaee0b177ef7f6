/*
 * Moves the workbench between the creation HUD and the selection HUD. Each switch hides the HUD
 * being left, runs the raise action, waits 2 s, and shows the other HUD. It then runs the lower
 * action. Going to selection, the robot buttons are rebuilt and the current robot's parts are
 * loaded after the end of the frame. Going to creation, the robot is shown instead of the
 * RoboMouse, all parts are reset to default and the RoboMouse flag is cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RobotWorkbenchManager : MonoBehaviour
{
  [SerializeField]
  RobotCreationManager mRobotCreationManager;
  [SerializeField]
  RobotSelectionManager mRobotSelectionManager;
  [SerializeField]
  Transform mCreationHUD;
  [SerializeField]
  Transform mSelectionHUD;
  [SerializeField]
  BaseActionHolder mRaiseCharacterAction;
  [SerializeField]
  BaseActionHolder mLowerCharacterAction;

  bool mIsSwitchingCharacterTypes = false;

  void Start()
  {
    
  }

  public void SwitchToSelection()
  {
    StartCoroutine(SwitchToSelectionCoroutine());
  }

  IEnumerator SwitchToSelectionCoroutine()
  {
    mCreationHUD.gameObject.SetActive(false);

    // Raise the characters
    if (mRaiseCharacterAction != null)
    {
      mRaiseCharacterAction.ExecuteAction();
    }
    // The 2 s wait runs with neither HUD visible while the raise action plays.
    yield return new WaitForSeconds(2f);

    // Enable Selection HUD
    mSelectionHUD.gameObject.SetActive(true);

    // The buttons are rebuilt and the parts are loaded only after the end of the frame in which
    // the selection HUD was enabled.
    yield return new WaitForEndOfFrame();
    mRobotSelectionManager.RegenerateButtons();
    mRobotSelectionManager.ReplaceCurrentRobotParts();

    // Lower the characters
    if (mLowerCharacterAction != null)
    {
      mLowerCharacterAction.ExecuteAction();
    }
  }

  public void SwitchToCreation()
  {
    StartCoroutine(SwitchToCreationCoroutine());
  }

  IEnumerator SwitchToCreationCoroutine()
  {
    mSelectionHUD.gameObject.SetActive(false);

    // Raise characters
    if (mRaiseCharacterAction != null)
    {
      mRaiseCharacterAction.ExecuteAction();
    }
    yield return new WaitForSeconds(2f);

    // Enable Creation HUD
    mCreationHUD.gameObject.SetActive(true);
    mSelectionHUD.gameObject.SetActive(false);

    mRobotSelectionManager.ShowRobot();
    mRobotCreationManager.SwitchAllPartsToDefault();
    // Clearing the flag here matters because RobotSelectionManager refuses deletes and the delete
    // HUD while it is set.
    Managers.SelectedRobot.SetIsUsingRoboMouse(false);

    // Lower the characters
    if (mLowerCharacterAction != null)
    {
      mLowerCharacterAction.ExecuteAction();
    }
    yield return new WaitForSeconds(0.5f);
  }
}

/*
 * Two public methods set SelectedRobot's RoboMouse flag: true for RoboMouse, false for PAL.
 */
using UnityEngine;

public class SelectCharacterAction : MonoBehaviour {

    public void SelectRoboMouse()
    {
        Managers.SelectedRobot.SetIsUsingRoboMouse(true);
    }

    public void SelectPALRobot()
    {
        Managers.SelectedRobot.SetIsUsingRoboMouse(false);
    }
}

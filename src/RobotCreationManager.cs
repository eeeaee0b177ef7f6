/*
 * Resets the robot being built to its default parts through the serialized RobotPartReplacer.
 */
using UnityEngine;

public class RobotCreationManager : MonoBehaviour
{
    [SerializeField]
    private RobotPartReplacer mRobotPartReplacer;

    public void SwitchAllPartsToDefault()
    {
        mRobotPartReplacer.ReplaceAllPartsWithDefault();
    }
}

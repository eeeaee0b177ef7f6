using UnityEngine;

// The robot workbench: builds a new robot from the catalogue's parts on the shown robot.
public class RobotCreationManager : MonoBehaviour
{
	[SerializeField]
	private RobotPartReplacer mRobotPartReplacer;

	public void SwitchAllPartsToDefault()
	{
		mRobotPartReplacer.ReplaceAllPartsWithDefault();
	}
}

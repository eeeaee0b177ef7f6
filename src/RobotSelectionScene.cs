/*
 * Robot selection screen. On Awake it applies the current robot's parts and shows either that
 * robot or RoboMouse according to the saved selection. It applies a robot's parts again whenever
 * the list generator reports a selected robot name.
 */
using UnityEngine;

public class RobotSelectionScene : UnityLib.SceneViewController {

	[SerializeField] CompubotRobotListGenerator mRobotListGenerator;
	[SerializeField] Transform mCharacterParent;
	[SerializeField] RobotPartReplacer mCurrentCharacter;
	[SerializeField] GameObject mRoboMouse;

	protected override void Awake()
	{
		base.Awake();

		// Registered here and removed in OnDestroy, so the generator keeps no callback to this
		// destroyed scene.
		mRobotListGenerator.RegisterRobotSelectedListener(ChangeRobot);
		mCurrentCharacter.ReplacePartsFromText(Managers.RobotFileLoader.GetCurrentRobotData(), true);

		if(Managers.SelectedRobot.IsUsingRoboMouse)
		{
			mRoboMouse.gameObject.SetActive(true);
			mCurrentCharacter.gameObject.SetActive(false);
		}
		else
		{
			mRoboMouse.gameObject.SetActive(false);
			mCurrentCharacter.gameObject.SetActive(true);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		mRobotListGenerator.UnregisterRobotSelectedListener(ChangeRobot);
	}

	public void ShowRoboMouse()
	{
		mRoboMouse.gameObject.SetActive(true);
		mCurrentCharacter.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the character and removes the list entry, then deletes the stored robot named by
	/// CurrentRobotName.
	/// </summary>
	public void DeleteRobot()
	{
		mCurrentCharacter.gameObject.SetActive(false);
		mRobotListGenerator.RemoveRobotFromList();
		Managers.RobotFileLoader.DeleteRobot(Managers.RobotFileLoader.CurrentRobotName);
	}

	/// <summary>
	/// Any list selection shows the robot character instead of RoboMouse, without changing the
	/// saved selection.
	/// </summary>
	void ChangeRobot(string robotName)
	{
		mRoboMouse.gameObject.SetActive(false);
		mCurrentCharacter.gameObject.SetActive(true);
		mCurrentCharacter.ReplacePartsFromText(Managers.RobotFileLoader.GetRobotData(robotName), true);
	}
}

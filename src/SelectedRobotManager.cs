using UnityEngine;

public class SelectedRobotManager : MonoBehaviour {

	private const string UsingRoboMouse = "UsingRoboMouse";
	
	// Reference for robot (colour etc) that is used in AR Mode. Used to help us figure out what robot type instnace of PAL should be
	// Possible colours are: Orange, Red, Yellow - Keep as public string

	[SerializeField] private GameObject mPALPlayerPrefab;
	[SerializeField] private GameObject mRoboMousePrefab;
	[SerializeField] private bool mIsUsingRoboMouse;


	public GameObject PALPlayerPrefab
	{
		get {return mPALPlayerPrefab;}
	}

	public GameObject RoboMousePrefab
	{
		get {return mRoboMousePrefab;}
	}

	public bool IsUsingRoboMouse
	{
		get {return mIsUsingRoboMouse;}
	}

	/// <summary>
	/// Persisted as 1 or 0 under "UsingRoboMouse" and read back in Awake, where the saved value
	/// overrides the serialized one.
	/// </summary>
	public void SetIsUsingRoboMouse(bool useRoboMouse)
	{
		mIsUsingRoboMouse = useRoboMouse;
		if (useRoboMouse == true) {
			PlayerPrefs.SetInt(UsingRoboMouse, 1);
				} else {
			PlayerPrefs.SetInt(UsingRoboMouse, 0);
		}
	}
	
	void Awake()
	{
		// Missing prefabs are only logged; the component keeps running.
		if (mPALPlayerPrefab == null)
			Debug.LogError("PAL Player Prefab is not set");
		if (mRoboMousePrefab == null)
			Debug.LogError("Robo Mouse Prefab is not set");

		// Any nonzero stored value means RoboMouse. On first run, with no key saved, RoboMouse is
		// chosen and stored as 1.
		if (PlayerPrefs.HasKey(UsingRoboMouse))
		{
			if (PlayerPrefs.GetInt(UsingRoboMouse) == 0)
			{
				mIsUsingRoboMouse = false;
			}
			else
			{
				mIsUsingRoboMouse = true;
			}
		}
		else
		{
			mIsUsingRoboMouse = true;
			PlayerPrefs.SetInt(UsingRoboMouse, 1);
		}
	}
}

/*
 * Builds one selector button per saved robot name, keyed by name, and shows each robot's photo as
 * the button's sprite. Button clicks are forwarded through this object's own robotSelected event
 * to registered listeners. Buttons can be rebuilt in full, or the current robot's button can be
 * removed after deletion. Start must run before RegenerateAllButtons or RemoveRobotFromList,
 * because Start creates the dictionary.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class CompubotRobotListGenerator : MonoBehaviour 
{
    [SerializeField]
    private RobotSelectorButton robotButtonPrefab;

    [SerializeField]
    private Transform parentObject;

    /// <summary>
    /// Maps each robot name to its button. GenerateButton overwrites any existing entry for the
    /// same name.
    /// </summary>
    private Dictionary<string, RobotSelectorButton> robotButtons;

    protected event System.Action<string> robotSelected;

    void VerifySerialization()
    {
        if (robotButtonPrefab == null)
        {
            Debug.LogError("Robot Button Prefab is not set");
        }
    }

	private void Awake()
	{
		VerifySerialization ();
	}

	// Use this for initialization
	void Start () 
    {
		Dictionary<string, string> robotDictionary = Managers.RobotFileLoader.SavedRobotDictionary;
		robotButtons = new Dictionary<string, RobotSelectorButton> ();
		foreach (KeyValuePair<string, string> pair in robotDictionary)
		{
			GenerateButton (pair.Key);
		}
	}
	
    public void RegenerateAllButtons()
    {
		Dictionary<string, string> robotDictionary = Managers.RobotFileLoader.SavedRobotDictionary;
		foreach (KeyValuePair<string, string> pair in robotDictionary)
		{
            string key = pair.Key;
            // Each listed robot's button is unsubscribed and destroyed before the dictionary is
            // cleared and rebuilt from the same saved list.
            if (robotButtons.ContainsKey(pair.Key))
            {
                robotButtons[key].UnregisterRobotSelectedListener(SelectRobot);
                Destroy(robotButtons[key].gameObject);
                robotButtons.Remove(key);
            }
		}

        robotButtons.Clear();
        foreach (KeyValuePair<string, string> pair in robotDictionary)
        {
            GenerateButton(pair.Key);
        }
    }

	public void GenerateButton (string robotName)
	{
		// If the prefab lacks a RobotSelectorButton component, the instance stays in the scene but
		// is not tracked.
		GameObject robotButton = UnityLib.SceneUtil.InstantiatePrefabAtTransform (robotButtonPrefab, parentObject.transform, true);
		RobotSelectorButton selectorButton = robotButton.GetComponent<RobotSelectorButton> ();
		if(selectorButton != null)
		{
			robotButtons [robotName] = selectorButton;
			LoadRobotSprite (selectorButton, robotName);

			selectorButton.mRobotName = robotName;

            selectorButton.RegisterRobotSelectedListener(SelectRobot);

        }
        else
        {
			Debug.Log ("Could not find robot selector button");
        }
    }

	private void LoadRobotSprite(RobotSelectorButton robotSelectorButton, string robotName)
	{
		// The photo file is named after the robot plus .png. A missing file hides the button image
		// instead of failing.
		Texture2D loadedTexture = Managers.PhotoFile.LoadPhoto (robotName + ".png");
		if(loadedTexture == null)
		{
			Debug.LogWarning ("Cannot create photo texture as Robot Icon file does not exist: " + robotName);
			robotSelectorButton.TurnOffImage ();
			return;
		}
		int width = loadedTexture.width;
		int height = loadedTexture.height;

		// The sprite covers the whole texture and has its pivot at the centre; for example, a 128
		// by 64 photo gives a 128 by 64 rect.
		Sprite loadedSprite = Sprite.Create (
			loadedTexture, 
			new Rect (x: 0, y: 0, width: width, height: height), 
			new Vector2 (0.5f, 0.5f));

		loadedTexture = null;
		robotSelectorButton.SetSprite (loadedSprite);
	}

	public void RemoveRobotFromList()
	{
		// Removes the button for the robot currently loaded, not for a name passed in. The
		// deletion message is shown even when no button matched.
		string robotName = Managers.RobotFileLoader.CurrentRobotName;
		if(robotButtons.ContainsKey(robotName))
		{
			robotButtons [robotName].UnregisterRobotSelectedListener (SelectRobot);
			Destroy (robotButtons [robotName].gameObject);
			robotButtons.Remove (robotName);
		}
		Managers.HUD.ShowGenericMessage ("Robot: " + robotName + " has been deleted", 3);
	}

    void SelectRobot(string robotName)
    {
        DispatchRobotSelected(robotName);
    }

    public void RegisterRobotSelectedListener(System.Action<string> listener)
    {
        robotSelected += listener;
    }

    public void UnregisterRobotSelectedListener(System.Action<string> listener)
    {
        robotSelected -= listener;
    }

    protected void DispatchRobotSelected(string robotName)
    {
        // With no listeners the event is null, so the dispatch is skipped.
        if (robotSelected == null)
        {
            return;
        }
        robotSelected(robotName);
    }
}

/*
 * A button for one robot. SelectRobot writes the robot's name into the file loader first and then
 * raises robotSelected with that name, so subscribed listeners already see the new current name.
 * The button keeps the sprite given to SetSprite and destroys it with itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class RobotSelectorButton : MonoBehaviour
{
  public string mRobotName;
  [SerializeField]
  Text mButtonText;
  [SerializeField]
  Image mRobotImage;
  Sprite mRobotSprite;

  protected event System.Action<string> robotSelected;

  void VerifySerialization()
  {
    if (mButtonText == null)
    {
      Debug.LogError("Button Text is not set");
    }

    if (mRobotImage == null)
    {
      Debug.LogError("Robot Image is not set");
    }
  }

  void Awake()
  {
    VerifySerialization();
  }

  void OnDestroy()
  {
    if (mRobotSprite != null)
    {
      // Any sprite passed to SetSprite is destroyed along with this button, so it must not be one
      // that other objects still use.
      Destroy(mRobotSprite);
      mRobotSprite = null;
    }
  }

  public void SelectRobot()
  {
    Managers.RobotFileLoader.CurrentRobotName = mRobotName;
    this.DispatchRobotSelected(this.mRobotName);
  }

  public void SetSprite(Sprite sprite)
  {
    mRobotSprite = sprite;
    mRobotImage.sprite = mRobotSprite;
  }

  public void TurnOffImage()
  {
    mRobotImage.enabled = false;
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
    // A C# event with no subscribers is null, so calling it without this check would throw.
    if (robotSelected == null)
      return;

    robotSelected(robotName);
  }
}

/*
 * Shows a level-select button as locked when its LoadLevelAction targets a level that LevelManager
 * reports as locked. It does this by swapping in the locked sprite and disabling the Button
 * component. Awake fills unset references from the same GameObject and logs each one still
 * missing. Start checks unlock state only once, so a later unlock shows only after the object is
 * created again.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LoadLevelAction))]
public class LoadLevelImageSettings : MonoBehaviour {

    [SerializeField]
    private Image mMyImage;
    [SerializeField]
    Sprite mUnlockedSprite;
    [SerializeField]
    Sprite mLockedSprite;


    [SerializeField]
    Button mMyButton;
    [SerializeField]
    LoadLevelAction mLoadLevelAction;

    void Awake()
    {
        if (mMyImage == null)
        {
            mMyImage = GetComponent<Image>();
        }
        if (mMyButton == null)
        {
            mMyButton = GetComponent<Button>();
        }
        if (mLoadLevelAction == null)
        {
            mLoadLevelAction = GetComponent<LoadLevelAction>();
        }
        if (mMyImage == null)
        {
            Debug.LogError("Image is not set: " +this.name);
        }
        if (mUnlockedSprite == null)
        {
            Debug.LogError("Unlocked Sprite is not set: " + this.name);
        }
        if (mLockedSprite == null)
        {
            Debug.LogError("Locked Sprite is not set: " + this.name);
        }
        if (mMyButton == null)
        {
            Debug.LogError("Button is not set: " + this.name);
        }
        if (mLoadLevelAction == null)
        {
            Debug.LogError("Load LevelAction is not set: " + this.name);
        }

    }

    void Start()
    {
        if (mLoadLevelAction == null)
        {
            mLoadLevelAction = GetComponent<LoadLevelAction>();
        }
        if (mLoadLevelAction == null)
        {
            Debug.LogError("Load Level Action is not set and could not be found on this object: " + this.name);
        }
        // Unlocked levels keep the sprite the Image already has.
        if (Managers.LevelManager.IsLevelUnlocked(mLoadLevelAction.SectionToLoad, mLoadLevelAction.LevelToLoad) == false)
        {
            mMyImage.sprite = mLockedSprite;
            // Only the Button component is turned off; the GameObject and its image stay visible.
            mMyButton.enabled = false;
        }
    }
}

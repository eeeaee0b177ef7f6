/*
 * A play/stop toggle for the command UI. Showing the stop sprite runs the start action and raises
 * blockers over the memory and instruction panels. Showing the start sprite runs the stop action
 * and lowers them. Sprites can be replaced at runtime without changing the current image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlCommand : MonoBehaviour {

    [SerializeField] private Image mMyImage;

    [SerializeField] private Sprite mStartSprite;
    [SerializeField] private Sprite mStopSprite;

    [SerializeField] private BaseActionHolder mStartAction;
    [SerializeField] private BaseActionHolder mStopAction;

    [SerializeField] private Image mMemoryPanelBlocker;
    [SerializeField] private Image mInstructionPanelBlocker;

    void Awake()
    {
        // Falls back to an Image on the same object when none is assigned.
        if(mMyImage == null)
        {
            mMyImage = GetComponent<Image>();
        }

        if(mStartSprite == null)
        {
            Debug.LogError("Start Sprite is not set");
        }

        if(mStopSprite == null)
        {
            Debug.LogError("Stop Sprite is not set");
        }

        if(mMemoryPanelBlocker == null)
        {
            Debug.LogError("Memory Panel Blocker is not set");
        }

        if(mInstructionPanelBlocker == null)
        {
            Debug.LogError("Instruction Panel Blocker is not set");
        }
    }

    /// <summary>
    /// The stop sprite appears together with the start action, so the button offers stopping while
    /// the blockers cover both panels.
    /// </summary>
    public void ShowStopSprite()
    {
        mMyImage.sprite = mStopSprite;

        if(mStartAction != null)
        {
            mStartAction.ExecuteAction();
        }

        mMemoryPanelBlocker.gameObject.SetActive(true);
        mInstructionPanelBlocker.gameObject.SetActive(true);
    }

    public void ShowStartSprite()
    {
        mMyImage.sprite = mStartSprite;

        if (mStopAction != null)
        {
            mStopAction.ExecuteAction();
        }

        mMemoryPanelBlocker.gameObject.SetActive(false);
        mInstructionPanelBlocker.gameObject.SetActive(false);
    }

    public void ChangeStartSprite(Sprite sprite)
    {
        mStartSprite = sprite;
    }

    public void ChangeStopSprite(Sprite sprite)
    {
        mStopSprite = sprite;
    }
}

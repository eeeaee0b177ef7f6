using UnityEngine;
using UnityLib;

/// <summary>
/// This class is used to provide an instance of an InputManager to input handlers
/// (such as touch managers).  In addition to giving everyone a unique instance of a 
/// manager so there is no risk of loss in input info, this class allows for easy 
/// re-alteration of input dependencies if switching between desktop and mobile development.
/// </summary>
public class InputManagerProvider : MonoBehaviour 
{
    /// <summary>
    /// Created in Awake and also on first access, so a touch manager whose Start reads InputManager
    /// before this Awake still gets the one instance that Update drives.
    /// </summary>
    private IInputManager mInputManager;

    public IInputManager InputManager
    {
        get
        {
            if (mInputManager == null)
            {
                mInputManager = CreateInputManager();
            }
            return mInputManager;
        }
    }

    private IInputManager CreateInputManager()
    {
        return Input.touchSupported ? (IInputManager)new TouchscreenInputManager() : new MouseKeyboardInputManager();
    }

    private void Awake()
    {
        if (mInputManager == null)
        {
            mInputManager = CreateInputManager();
        }
    }

    /// <summary>
    /// Polls the platform input once per frame; the manager then dispatches to its registered
    /// handlers.
    /// </summary>
    private void Update()
    {
        mInputManager.UpdateInput();
    }
}

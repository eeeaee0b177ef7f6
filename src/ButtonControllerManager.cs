using UnityEngine;

// Manager slot for the button controllers; buttons route their touches through ObjectTouchManager.
public class ButtonControllerManager : MonoBehaviour
{
}

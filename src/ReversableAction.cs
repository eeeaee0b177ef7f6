using UnityEngine;

// A component beside an action holder that can undo that holder's action (run when a level is reset).
public abstract class ReversableAction : MonoBehaviour
{
	public abstract void ReverseAction();
}

using UnityEngine;

// Base of the components that perform one action when triggered (wired in the inspector).
// Subclasses call base.ExecuteAction() first.
public abstract class BaseActionHolder : MonoBehaviour
{
	public virtual void ExecuteAction()
	{
	}
}

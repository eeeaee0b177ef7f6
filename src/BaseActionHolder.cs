/*
 * Base for actions wired in the inspector. ExecuteAction does nothing unless a subclass overrides
 * it.
 */
using UnityEngine;

public abstract class BaseActionHolder : MonoBehaviour
{
    public virtual void ExecuteAction()
    {
    }
}

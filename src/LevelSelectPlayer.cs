/*
 * Relays a completion signal: OnComplete calls every listener registered through
 * RegisterActionCompleteListener, and does nothing when none are registered.
 */
using UnityEngine;

public class LevelSelectPlayer : MonoBehaviour
{ 
    protected event System.Action actionComplete;
  
    public void OnComplete()
    {
        DispatchActionComplete();
    }

    public void RegisterActionCompleteListener(System.Action listener)
    {
        actionComplete += listener;
    }

    public void UnregisterActionCompleteListener(System.Action listener)
    {
        actionComplete -= listener;
    }

    protected void DispatchActionComplete()
    {
        if (actionComplete == null)
        {
            return;
        }

        actionComplete();
    }
}

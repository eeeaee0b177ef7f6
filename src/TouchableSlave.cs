/*
 * Passes touch events on to the TouchableComponent on its parent object, if there is one, so a
 * child object can act for its parent. Down and up also run this component's own base handling
 * first; touch updates, touch out and touch return are only passed on.
 */
using UnityEngine;
using UnityLib;

public class TouchableSlave : TouchableComponent
{
    public override void HandleTouchDown(TouchData tData)
    {
        base.HandleTouchDown(tData);

        if (transform.parent != null)
        {
            // If the parent's component is itself a TouchableSlave, it forwards again, so events
            // climb until they reach a non-slave component or an object with no parent or no such
            // component.
            TouchableComponent touchComp = transform.parent.GetComponent<TouchableComponent>();
            if (touchComp != null)
            {
                touchComp.HandleTouchDown(tData);
            }
        }
    }

    public override void HandleTouchUp(TouchData tData)
    {
        base.HandleTouchUp(tData);

        if (transform.parent != null)
        {
            TouchableComponent touchComp = transform.parent.GetComponent<TouchableComponent>();
            if (touchComp != null)
            {
                touchComp.HandleTouchUp(tData);
            }
        }
    }

    /// <summary>
    /// The base update handling is skipped here, so only the parent reacts to movement.
    /// </summary>
    public override void HandleTouchesUpdated(ITouchDataProvider touchDataProvider)
    {
        if (transform.parent != null)
        {
            TouchableComponent touchComp = transform.parent.GetComponent<TouchableComponent>();
            if (touchComp != null)
            {
                touchComp.HandleTouchesUpdated(touchDataProvider);
            }
        }
    }

    public override void HandleTouchOut(TouchData tData)
    {
        if (transform.parent != null)
        {
            TouchableComponent touchComp = transform.parent.GetComponent<TouchableComponent>();
            if (touchComp != null)
            {
                touchComp.HandleTouchOut(tData);
            }
        }
    }

    public override void HandleTouchReturned(TouchData tData)
    {
        if (transform.parent != null)
        {
            TouchableComponent touchComp = transform.parent.GetComponent<TouchableComponent>();
            if (touchComp != null)
            {
                touchComp.HandleTouchReturned(tData);
            }
        }
    }
}

using System;
using UnityEngine;

using UnityLib;

/// <summary>
/// NumTouches drives forfeit handler registration in ObjectTouchManager, so overrides of
/// HandleTouchDown and HandleTouchUp must keep the count in step.
/// </summary>
public abstract class TouchableComponent : MonoBehaviour, ITouchable
{
    private Action<TouchableComponent, TouchableComponent, int> mTouchForfeitHandlers;

    private Action<TouchableComponent> mTapHandlers;
    private Action<TouchableComponent> mTouchUpHandlers;
    private Action<TouchableComponent> mTouchDownHandlers;

	protected int mNumTouches = 0;

    public int GetNumTouches()
    {
        return mNumTouches;
    }

    public int NumTouches
    {
        get { return mNumTouches; }
    }

    //This method can be overridden by more specific implementations
    //to control how this component responds to a touch event. This
    //is mainly responsible for updating the component's "NumTouches" value
    //which is used by other systems to determine what component is receiving
    //a contextual touch.
    public virtual void HandleTouchDown(TouchData tData)
    {
        // Counted before dispatch so listeners see the new count.
        mNumTouches++;
        DispatchTouchDownEvent();
    }

    //This method can be overridden by more specific implementations
    //to control how this component responds to a touch up event. This
    //is mainly responsible for updating the component's "NumTouches" value.
    public virtual void HandleTouchUp(TouchData tData)
    {
        // Not clamped; a touch up without a matching down takes the count below zero.
        mNumTouches--;
        DispatchTouchUpEvent();
    }

    //No need to keep track of the number of touches for mouse over event, since
    //(currently) only one mouse cursor is allowed
    public virtual void HandleMouseOver(TouchData tData)
    {
    }

    public virtual void HandleMouseOut(TouchData tData)
    {
    }

    public virtual void HandleMouseOverUpdated(TouchData tData)
    {
    }

    public virtual void HandleTouchesUpdated(ITouchDataProvider touchDataProvider)
    {
    }

    public virtual void HandleTouchOut(TouchData tData)
    {
    }

    public virtual void HandleTouchReturned(TouchData tData)
    {
    }

    public void AddTouchForfeitHandler(Action<TouchableComponent, TouchableComponent, int> handler)
    {
        mTouchForfeitHandlers += handler;
    }

    public void RemoveTouchForfeitHandler(Action<TouchableComponent, TouchableComponent, int> handler)
    {
        mTouchForfeitHandlers -= handler;
    }

    protected virtual void ForfeitTouches(TouchableComponent recipient)
    {
        // Zeroed before the handlers run, so ObjectTouchManager sees no remaining touches while
        // handing them on.
        mNumTouches = 0;
        if (mTouchForfeitHandlers != null)
        {
            // -1 asks the handlers to forfeit every touch this object holds.
            mTouchForfeitHandlers(this, recipient, -1);
        }
    }

    protected virtual void ForfeitTouches(TouchableComponent recipient, int touchId)
    {
        // A negative ID means all touches, the same as the single-argument overload.
        if (touchId >= 0)
        {
           mNumTouches--;
        }
        else
        {
            mNumTouches = 0;
        }

        if (mTouchForfeitHandlers != null)
        {
            mTouchForfeitHandlers(this, recipient, touchId);
        }
    }

    public void AddTapHandler(Action<TouchableComponent> handler)
    {
        mTapHandlers += handler;
    }

    public void RemoveTapHandler(Action<TouchableComponent> handler)
    {
        mTapHandlers -= handler;
    }

    protected virtual void DispatchTapEvent()
    {
        if (mTapHandlers != null)
        {
            mTapHandlers(this);
        }
    }

    public void AddTouchDownListener(Action<TouchableComponent> handler)
    {
        mTouchDownHandlers += handler;
    }

    public void RemoveTouchDownListener(Action<TouchableComponent> handler)
    {
        mTouchDownHandlers -= handler;
    }

    protected void DispatchTouchDownEvent()
    {
        if (mTouchDownHandlers != null)
        {
            mTouchDownHandlers(this);
        }
    }

    public void AddTouchUpListener(Action<TouchableComponent> handler)
    {
        mTouchUpHandlers += handler;
    }

    public void RemoveTouchUpListener(Action<TouchableComponent> handler)
    {
        mTouchUpHandlers -= handler;
    }

    protected void DispatchTouchUpEvent()
    {
        if (mTouchUpHandlers != null)
        {
            mTouchUpHandlers(this);
        }
    }
}

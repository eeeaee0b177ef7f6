/*
 * Polls Unity's touch list once per call and mirrors it as tracked TouchData records in screen
 * coordinates. Begun touches are added and dispatched as down events, while ended or canceled ones
 * are dispatched as up events and then dropped. Finally, every still-tracked touch gets its
 * position refreshed before a single touches-updated dispatch.
 */
using UnityEngine;

namespace UnityLib
{
    public class TouchscreenInputManager : BaseInputManager
    {
        public TouchscreenInputManager()
        {
        }

        public override void UpdateInput()
        {
            TouchData tData;

            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    tData = new TouchData(touch.fingerId, new Vector3(touch.position.x, touch.position.y, 0));
                    mTouches.Add(tData);
                    DispatchTouchDownEvent(tData);
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    tData = GetTouchData(touch.fingerId);

                    if (tData != null)
                    {
						tData.UpdateCurrentLocation(new Vector3(touch.position.x, touch.position.y, tData.CurLocation.z));

                        DispatchTouchUpEvent(tData);
                        // Removal comes after the dispatch because up handlers, such as the object
                        // touch manager, look the touch up again through GetTouchData.
                        mTouches.Remove(tData);
                    }
                    else
                    {
                        Debug.LogWarning("Received a touch up for a touch not managed by this manager." + 
                            "This could simply be a touch placed down in one scene and lifted up in another.");
                    }
                }
            }

            // This pass runs after the phase pass, so touches lifted this frame are already
            // removed and GetTouchData skips them.
            foreach (Touch touch in Input.touches)
            {
                TouchData td = GetTouchData(touch.fingerId);
                if (td != null)
                {
                    td.UpdateCurrentLocation(touch.position.x, touch.position.y);
                }
            }
            DispatchTouchesUpdatedEvent();
        }
    }
}

/*
 * Shows a mesh for each state of a SimpleButton by swapping the MeshFilter's mesh, in edit mode as
 * well as in play. The touch overrides set the mesh right after the base class updates
 * CurrentState, while Update catches any other state change and records which state is on screen.
 */
using UnityEngine;
using UnityLib;

//To allow tasks such as button selection when playing
[ExecuteInEditMode]

public class SimpleMeshButton : SimpleButton
{
    public Mesh UpStateMesh;
    public Mesh DownStateMesh;
    private ButtonState mShownButtonState;

    public virtual void Update()
    {
        if (mShownButtonState != CurrentState)
        {

            switch (CurrentState)
            {
                case ButtonState.ButtonDown:
                    if (DownStateMesh != null)
                    {
                        GetComponent<MeshFilter>().mesh = DownStateMesh;
                        // The shown state is recorded only when a mesh was assigned, so a missing
                        // mesh is retried every frame.
                        mShownButtonState = CurrentState;
                    }
                    break;

               
                case ButtonState.ButtonUp:
                // Any state other than ButtonDown is shown with the up mesh.
                default:
                    if (UpStateMesh != null)
                    {
                        GetComponent<MeshFilter>().mesh = UpStateMesh;
                        mShownButtonState = CurrentState;
                    }
                    break;
            }
        }
    }

    public override void HandleTouchDown(TouchData tData)
    {
        // The base runs first so the mesh reflects the state it has just set.
        base.HandleTouchDown(tData);
        GetComponent<MeshFilter>().mesh = CurrentState == ButtonState.ButtonDown ? DownStateMesh : UpStateMesh;
    }

    public override void HandleTouchOut(TouchData tData)
    {
        base.HandleTouchOut(tData);
        GetComponent<MeshFilter>().mesh = CurrentState == ButtonState.ButtonDown ? DownStateMesh : UpStateMesh;
    }

    public override void HandleTouchUp(TouchData tData)
    {
        base.HandleTouchUp(tData);
        GetComponent<MeshFilter>().mesh = UpStateMesh;
    }

    void OnApplicationQuit()
    {
        //When button changed to a "down" state, it will stay there until called again.
        GetComponent<MeshFilter>().mesh = UpStateMesh;
    }


}

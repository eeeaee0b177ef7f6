/*
 * Lets a robot command tile be clicked or dragged onto memory slots and the instruction panel,
 * using UI raycasts at the pointer position. Start fills in any missing references, and pointer
 * down and up switch the tile's highlight on and off. A click or the end of a drag both go through
 * PerformRayCastCommandAction, which hands the command to the front-most memory slot or
 * instruction panel under the pointer. During a drag the tile follows the mouse while
 * PerformRayCastHoverAction keeps mCurrentNormalSlot and mCurrentInBetweenSlot pointing at the
 * highlighted slot. mIsBeingDragged stops a click that belongs to a drag from running the drop
 * logic, and three events report drag start and whether the drop hit a target.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// RequireComponent guarantees a RobotCommand on this GameObject, which Start falls back to when
/// mRobotCommand is not assigned in the inspector.
/// </summary>
[RequireComponent(typeof(RobotCommand))]
public class CommandInputHandler : MonoBehaviour,
    IBeginDragHandler, IDragHandler, IEndDragHandler,
    IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private RobotCommand mRobotCommand;
    [SerializeField]
    private CommandInputHandlerMaster mCommandDragHandlerMaster;

    private Transform startParent;
    /// <summary>
    /// Captured once in Start, in world space, and restored at the end of every drag whatever the
    /// outcome.
    /// </summary>
    private Vector3 startPosition;

    /// <summary>
    /// True from OnBeginDrag until the end of OnEndDrag; OnPointerClick checks it so a click
    /// arriving while a drag is open does nothing.
    /// </summary>
    private bool mIsBeingDragged = false;

    [SerializeField]
    private LayerMask layerMask;

    /// <summary>
    /// Normal slot whose held command is lit by hovering; set to null when the pointer is over no
    /// slot or when a drop onto a slot succeeds.
    /// </summary>
    private MemorySlot mCurrentNormalSlot;
    /// <summary>
    /// In-between slot whose own image is currently shown; DisableCurrentInBetweenSlotHighlight
    /// hides it and sets this field back to null.
    /// </summary>
    private MemorySlot mCurrentInBetweenSlot;

    /// <summary>
    /// When false only clicks are ignored; dragging still works.
    /// </summary>
    public bool mIsClickEnabled = true;

    /// <summary>
    /// Each of the three events receives the command being dragged and is raised through its
    /// Dispatch method, which skips it when nobody is listening.
    /// </summary>
    protected event System.Action<RobotCommand> dragBegin;

    protected event System.Action<RobotCommand> dragEndOffButtonFinished;
    protected event System.Action<RobotCommand> dragEndOnButtonFinished;

    // Setup references
    private void Start()
    {
        // Inspector values take priority; the lookups below only run for references that are still
        // empty.
        if (mRobotCommand == null)
        {
            mRobotCommand = GetComponent<RobotCommand>();
        }

        if (mCommandDragHandlerMaster == null)
        {
            // If several masters exist, whichever one FindObjectOfType returns is used.
            mCommandDragHandlerMaster = FindObjectOfType<CommandInputHandlerMaster>();
        }

        if (mCommandDragHandlerMaster == null)
        {
            Debug.Log("Could not find Command Drag Handler Master");
        }

        startPosition = transform.position;
    }

    // Mouse interactions
    public void OnPointerDown(PointerEventData eventData)
    {
        if (mRobotCommand != null)
        {
            mRobotCommand.TurnHighlightOn(true, false);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (mRobotCommand != null)
        {
            mRobotCommand.TurnHighlightOn(false, false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Don't add to memory slot if this is the tail end of a drag or if its disabled
        if (mIsBeingDragged || !mIsClickEnabled)
        {
            return;
        }

        // The raycast is taken at the click position, so a click only does something when a memory
        // slot or the instruction panel lies under the pointer; the returned bool is ignored here.
        PerformRayCastCommandAction(eventData);
    }

    // Dragging Interactions
    public void OnBeginDrag(PointerEventData eventData)
    {
        mIsBeingDragged = true;
        // Listeners hear about the drag before the tile is moved or reparented.
        DispatchDragBeginFinished(mRobotCommand);

        // The memory panels' grid layouts go to the back for the whole drag and are brought to the
        // front again in OnEndDrag, so these two calls must stay paired.
        mCommandDragHandlerMaster.SetMemoryPanelsGridLayoutToBack();

        if (mRobotCommand != null)
        {
            // Moving the tile under the priority transform and making it the last sibling draws it
            // above the other UI while it is dragged.
            mRobotCommand.transform.SetParent(mCommandDragHandlerMaster.CommandPriorityTransform);
            mRobotCommand.transform.SetAsLastSibling();
            mRobotCommand.TurnHighlightOn(true, false);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Input.mousePosition is in screen pixels and is assigned directly as the tile's world
        // position.
        transform.position = Input.mousePosition;

        PerformRayCastHoverAction(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (mRobotCommand != null)
        {
            mRobotCommand.TurnHighlightOn(false, false);
        }

        // The tile snaps back before the drop is handled; the drop target comes from the pointer
        // position in eventData, not from where the tile is.
        transform.position = startPosition;

        // True means a slot or the instruction panel took the command, which decides which of the
        // two end events fires.
        if (!PerformRayCastCommandAction(eventData))
        {
            DispatchDragEndOffButtonFinished(mRobotCommand);
        }
        else
        {
            DispatchDragEndOnButtonFinished(mRobotCommand);
        }

        // A slot hit already clears the in-between highlight, but a drop on the instruction panel
        // or on nothing does not, so it is cleared here as well.
        DisableCurrentInBetweenSlotHighlight();

        mCommandDragHandlerMaster.SetMemoryPanelsGridLayoutToFront();

        mIsBeingDragged = false;
    }

    // Mouse and Raycast interactions with objects
    private bool PerformRayCastCommandAction(PointerEventData eventData)
    {
        // EventSystem.RaycastAll returns hits sorted front-most first, so the first result with a
        // slot or panel wins and everything behind it is ignored.
        List<RaycastResult> results = new List<RaycastResult>();

        EventSystem.current.RaycastAll(eventData, results);

        foreach (RaycastResult rayCastResult in results)
        {
            // Try to turn on the button we can hover onto
            MemorySlot memorySlot = rayCastResult.gameObject.GetComponent<MemorySlot>();
            if (memorySlot != null)
            {
                // The slot's generator then becomes the master's current one, so later drops on
                // the instruction panel go to the last slot used; for example, dropping on slot A
                // and then on the panel adds the command to A's list.
                memorySlot.PerformActionWithCommand(mRobotCommand);

                mCommandDragHandlerMaster.SetCurrentCommandListButtonGenerator(memorySlot.GetCommandListButtonGeneratorMaster());

                DisableCurrentInBetweenSlotHighlight();

                DisableCurrentNormalSlotHighlight();
                // The reference is dropped so that later hover cleanup no longer touches this
                // slot's command.
                mCurrentNormalSlot = null;

                return true;
            }

            // Try to turn on the button we can hover onto
            InstructionPanel instructionPanel = rayCastResult.gameObject.GetComponent<InstructionPanel>();
            if (instructionPanel != null)
            {
                // A panel drop only adds the command once a generator exists, set in the inspector
                // or by an earlier slot drop; without one the hit still returns true.
                if (mCommandDragHandlerMaster.GetCommandListButtonGenerator() != null)
                {
                    mCommandDragHandlerMaster.GetCommandListButtonGenerator().AddNewCommandForMemorySlot(mRobotCommand);
                }

                return true;
            }
        }

        return false;
    }

    private void PerformRayCastHoverAction(PointerEventData eventData)
    {
        // Same raycast as the drop path, but here only the front-most memory slot under the
        // pointer is handled on each drag frame.
        List<RaycastResult> results = new List<RaycastResult>();

        EventSystem.current.RaycastAll(eventData, results);

        foreach (RaycastResult rayCastResult in results)
        {
            // Try to turn on the button we can hover onto
            MemorySlot memorySlot = rayCastResult.gameObject.GetComponent<MemorySlot>();
            if (memorySlot != null)
            {
                // In-between slots show their own image, while normal slots light up the command
                // they hold.
                if (memorySlot.IsInBetweenSlot)
                {
                    // The previous in-between slot is hidden only when a different one is hovered,
                    // so staying over the same slot keeps its image on.
                    if (mCurrentInBetweenSlot != null && mCurrentInBetweenSlot != memorySlot)
                    {
                        mCurrentInBetweenSlot.TurnOnMemorySlotImage(false);
                    }

                    // This turns off the normal slot's command highlight but leaves
                    // mCurrentNormalSlot set until another normal slot or empty space is hovered.
                    DisableCurrentNormalSlotHighlight();
                    mCurrentInBetweenSlot = memorySlot;

                    memorySlot.TurnOnMemorySlotImage(true);
                }
                else
                {
                    DisableCurrentNormalSlotHighlight();
                    DisableCurrentInBetweenSlotHighlight();

                    mCurrentNormalSlot = memorySlot;

                    if (mCurrentNormalSlot.mRobotCommand != null)
                    {
                        mCurrentNormalSlot.mRobotCommand.TurnHighlightOn(true, false);
                    }
                }

                // Only the first slot hit counts; slots further back are never checked.
                return;
            }
        }

        // The pointer is over no slot, so both kinds of highlight are cleared.
        DisableCurrentInBetweenSlotHighlight();
        DisableCurrentNormalSlotHighlight();
        mCurrentNormalSlot = null;
    }

    private void DisableCurrentNormalSlotHighlight()
    {
        // Only the held command is un-highlighted; clearing the reference is left to the caller.
        if (mCurrentNormalSlot != null && mCurrentNormalSlot.mRobotCommand != null)
        {
            mCurrentNormalSlot.mRobotCommand.TurnHighlightOn(false, false);
        }
    }

    private void DisableCurrentInBetweenSlotHighlight()
    {
        // Hides the image and forgets the slot, so a second call does nothing.
        if (mCurrentInBetweenSlot != null)
        {
            mCurrentInBetweenSlot.TurnOnMemorySlotImage(false);
            mCurrentInBetweenSlot = null;
        }
    }

    // Dispatchers (Command)
    public void RegisterDragBeginListener(System.Action<RobotCommand> listener)
    {
        // Standard multicast delegate: adding the same listener twice makes it run twice, and each
        // unregister call removes one copy.
        dragBegin += listener;
    }
    public void UnregisterDragBeginListener(System.Action<RobotCommand> listener)
    {
        dragBegin -= listener;
    }
    protected void DispatchDragBeginFinished(RobotCommand command)
    {
        // An event with no subscribers is null, and invoking it would throw.
        if (dragBegin == null)
        {
            return;
        }

        dragBegin(command);
    }

    public void RegisterDragEndOffButtonFinishedListener(System.Action<RobotCommand> listener)
    {
        dragEndOffButtonFinished += listener;
    }
    public void UnregisterDragEndOffButtonFinishedListener(System.Action<RobotCommand> listener)
    {
        dragEndOffButtonFinished -= listener;
    }
    protected void DispatchDragEndOffButtonFinished(RobotCommand command)
    {
        // Raised when the drop raycast found neither a slot nor the instruction panel.
        if (dragEndOffButtonFinished == null)
        {
            return;
        }

        dragEndOffButtonFinished(command);
    }

    public void RegisterDragEndOnButtonFinishedListener(System.Action<RobotCommand> listener)
    {
        dragEndOnButtonFinished += listener;
    }
    public void UnregisterDragEndOnButtonFinishedListener(System.Action<RobotCommand> listener)
    {
        dragEndOnButtonFinished -= listener;
    }
    protected void DispatchDragEndOnButtonFinished(RobotCommand command)
    {
        // Raised when a slot or the instruction panel took the command.
        if (dragEndOnButtonFinished == null)
        {
            return;
        }

        dragEndOnButtonFinished(command);
    }
}

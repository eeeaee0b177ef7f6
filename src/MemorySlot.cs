/*
 * A UI slot that holds one RobotCommand reference. When PerformActionWithCommand is called, it
 * raises slotSelected with itself paired with the given command, and the generator listens for
 * this to place or insert commands.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(Image))]
public class MemorySlot : MonoBehaviour {
    [SerializeField]
    CommandListButtonGenerator mCommandListButtonGeneratorMaster;

    /// <summary>
    /// Assigned by the generator; null means the slot is empty.
    /// </summary>
    public RobotCommand mRobotCommand;

    [SerializeField]
    bool mIsInBetweenSlot;
    public bool IsInBetweenSlot {
        get { return mIsInBetweenSlot; }
    }

    [SerializeField]
    int mFunctionNumber;
    public int FunctionNumber { get { return mFunctionNumber; } }

    Image mImage;

    void Awake() {
        mImage = GetComponent<Image>();
    }

    public void SetMaster(CommandListButtonGenerator commandListButtonGenerator) {
        mCommandListButtonGeneratorMaster = commandListButtonGenerator;
    }
    public CommandListButtonGenerator GetCommandListButtonGeneratorMaster() {
        return mCommandListButtonGeneratorMaster;
    }

    public void PerformActionWithCommand(RobotCommand robotCommand) {
        KeyValuePair<MemorySlot, RobotCommand> memSlot = new KeyValuePair<MemorySlot, RobotCommand>(this, robotCommand);
        DispatchSlotSelected(memSlot);
    }

    /// <summary>
    /// Only in-between slots react. It toggles alpha between 0 and 1 and keeps the colour, and it
    /// relies on Awake having cached the Image.
    /// </summary>
    public void TurnOnMemorySlotImage(bool enabled) {
        if(mIsInBetweenSlot == false) {
            return;
        }

        if (enabled == false) {
            Color newColor = mImage.color;
            newColor.a = 0f;
            mImage.color = newColor;
        }
        else {
            Color newColor = mImage.color;
            newColor.a = 1f;
            mImage.color = newColor;
        }
    }

    // Memory Slot Selected
    protected event System.Action<KeyValuePair<MemorySlot, RobotCommand>> slotSelected;
    public void RegisterSlotSelectedListener(System.Action<KeyValuePair<MemorySlot, RobotCommand>> listener) {
        slotSelected += listener;
    }
    public void UnregisterSlotSelectedListener(System.Action<KeyValuePair<MemorySlot, RobotCommand>> listener) {
        slotSelected -= listener;
    }
    protected void DispatchSlotSelected(KeyValuePair<MemorySlot, RobotCommand> slotAndCommand) {
        if (slotSelected != null)
            slotSelected(slotAndCommand);
    }
}

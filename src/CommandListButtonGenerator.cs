/*
 * Builds and maintains the on-screen list of command buttons for a CommandQueue. It keeps
 * mRobotCommandList and mMemorySlotList aligned by index, so slot i holds command i. Memory slots
 * report selections through their slot-selected events, which Initialize hooks up: ordinary slots
 * go to ReplaceMemorySlot and in-between slots go to AddMemorySlotBetween. Both ask the
 * CommandQueue to create the command, and the queue calls back into GenerateButton. Drag callbacks
 * on each generated button lead to RemoveButton or ButtonPickUp, which drop the command, repack
 * the slots and remove it from the queue.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityLib;

public class CommandListButtonGenerator : MonoBehaviour {

    [SerializeField]
    int mMaxNumCommands = 12;
    [SerializeField]
    CommandQueue mCommandQueue;
    [SerializeField]
    List<RobotCommand> mRobotCommandList;
    [SerializeField]
    List<MemorySlot> mMemorySlotList;
    [SerializeField]
    List<MemorySlot> mMemorySlotBetweenList;

    [SerializeField]
    GameObject mParentObject;

    [SerializeField]
    BaseActionHolder mAddSoundAction;
    [SerializeField]
    BaseActionHolder mRemoveSoundAction;


    /// <summary>
    /// Set by RegisterMemorySlots so UnregisterMemorySlots skips removal when Initialize never ran.
    /// </summary>
    bool mInitialized = false;


	// Use this for initialization
	void Start () {
	}

    void VerifySerialization() {
        if(mParentObject == null) {
            Debug.LogError("Robot Button Prefab is not set");
        }
    }

    void OnDestroy() {
        UnregisterMemorySlots();
    }

    public void Initialize() {
        RegisterMemorySlots();
    }

    /// <summary>
    /// Each slot also gets this generator as its master, which MemorySlot exposes through
    /// GetCommandListButtonGeneratorMaster.
    /// </summary>
    void RegisterMemorySlots() {
        mInitialized = true;
        foreach (MemorySlot memorySlot in mMemorySlotList) {
            memorySlot.RegisterSlotSelectedListener(ReplaceMemorySlot);
            memorySlot.SetMaster(this);
        }
        foreach (MemorySlot memorySlot in mMemorySlotBetweenList) {
            memorySlot.RegisterSlotSelectedListener(AddMemorySlotBetween);
            memorySlot.SetMaster(this);
        }
    }
    void UnregisterMemorySlots() {
        if(mInitialized == false) {
            return;
        }
        foreach (MemorySlot memorySlot in mMemorySlotList) {
            memorySlot.UnregisterSlotSelectedListener(ReplaceMemorySlot);
        }
        foreach (MemorySlot memorySlot in mMemorySlotBetweenList) {
            memorySlot.UnregisterSlotSelectedListener(AddMemorySlotBetween);
        }
    }
    /**
     * buttonPrefab - the button that will be added to the list,
     * specify the index for where it should go. If left undefined it will be put at the end
     **/
    public RobotCommand GenerateButton(RobotCommand commandPrefab, int index = -1) {
        if(commandPrefab == null) {
            Debug.LogError("Prefab was null when generating button");
            return null;
        }
        GameObject newCommandObject = SceneUtil.InstantiatePrefabAtTransform(commandPrefab.gameObject, mParentObject.transform, false);
        // was getting a bug where the scale of the instantiated button  was weird, this should fix it
        newCommandObject.transform.localScale = new Vector3(1f, 1f, 1f);

        // With index -1 and two commands already listed, the new command becomes item 2 and slot 2
        // takes it, with its sprite set from slot 2's FunctionNumber. With index 1 it is inserted
        // at 1 and slot 1 takes it, but later slots keep their old references until
        // ReorganiseMemorySlots runs, which the slot handlers below call after creation.
        RobotCommand newCommand = newCommandObject.GetComponent<RobotCommand>();
        if(newCommand != null) {
            if(index == -1) {
                mRobotCommandList.Add(newCommand);

                mMemorySlotList[mRobotCommandList.Count - 1].mRobotCommand = newCommand;
                mMemorySlotList[mRobotCommandList.Count - 1].mRobotCommand.ChangeSpriteOnFunctionNumber(mMemorySlotList[mRobotCommandList.Count - 1].FunctionNumber);
            }
            else {
                mRobotCommandList.Insert(index, newCommand);

                mMemorySlotList[index].mRobotCommand = newCommand;
                mMemorySlotList[index].mRobotCommand.ChangeSpriteOnFunctionNumber(mMemorySlotList[index].FunctionNumber);
            }
        }

        CommandInputHandler commandInputHandler = newCommandObject.GetComponent<CommandInputHandler>();
        if(commandInputHandler != null) {
            commandInputHandler.RegisterDragEndOnButtonFinishedListener(DragOnButton);
            commandInputHandler.RegisterDragEndOffButtonFinishedListener(DragOffButton);
            commandInputHandler.RegisterDragBeginListener(ButtonPickUp);

            // Click is disabled so buttons in this list react only to drags.
            commandInputHandler.mIsClickEnabled = false;
        }

        if(mAddSoundAction != null)
        { 
            mAddSoundAction.ExecuteAction();
        }

        newCommand.TurnHighlightOn(false, false);

        return newCommand;
    }

    /// <summary>
    /// Slots are rebuilt from scratch: all are cleared, then slot i gets command i. For example,
    /// commands A, B, C in slots 0 to 2 with B removed leaves A in slot 0, C in slot 1 and slot 2
    /// empty. The button is then unhooked from its drag listeners, removed from the queue and
    /// destroyed. The sound plays only when playSound is true.
    /// </summary>
    void RemoveButton(RobotCommand command, bool playSound = true) {
        if(mRobotCommandList.Contains(command)) {
            mRobotCommandList.Remove(command);
        }

        foreach (MemorySlot memorySlot in mMemorySlotList) {
            memorySlot.mRobotCommand = null;
        }
        for(int i = 0; i < mRobotCommandList.Count; i++) {
            mMemorySlotList[i].mRobotCommand = mRobotCommandList[i];
        }

        CommandInputHandler commandInputHandler = command.GetComponent<CommandInputHandler>();
        if (commandInputHandler != null)
        {
            commandInputHandler.UnregisterDragEndOnButtonFinishedListener(DragOnButton);
            commandInputHandler.UnregisterDragEndOffButtonFinishedListener(DragOffButton);
            commandInputHandler.UnregisterDragBeginListener(ButtonPickUp);
        }

        if (mRemoveSoundAction != null && playSound)
        {
            mRemoveSoundAction.ExecuteAction();
        }

        mCommandQueue.RemoveCommand(command);

        command.UnregisterCommandClickedListener(RemoveButton);

        // Destroyed last, after every list and listener reference to it has been dropped.
        GameObject.Destroy(command.gameObject);
    }
    void DragOnButton(RobotCommand command) {
        // a slot was clicked to go back on the vertical content panel so just remove it
        RemoveButton(command, false);
    }
    void DragOffButton(RobotCommand command) {
        // a slot was clicked to go back on the vertical content panel so just remove it
        RemoveButton(command, true);
    }

    public void ClearAllCommands() {
        // A copy is iterated because RemoveButton removes from mRobotCommandList, and changing a
        // List while enumerating it throws InvalidOperationException.
        List<RobotCommand> robotCommandList = new List<RobotCommand>();
        foreach (RobotCommand command in mRobotCommandList) {
            robotCommandList.Add(command);
        }
        foreach (RobotCommand command in robotCommandList) {
            RemoveButton(command, false);
        }
        robotCommandList.Clear();
    }

    public void AddNewCommandForMemorySlot(RobotCommand command) {
        // Runs as a coroutine so the fly-in animation can span several frames.
        StartCoroutine(AddNewCommandForMemorySlotCoroutine(command));
    }
    IEnumerator AddNewCommandForMemorySlotCoroutine(RobotCommand command) {
        bool continueFunction = true;
        // When the list is already full, it only logs and nothing is created.
        if (mRobotCommandList.Count >= mMaxNumCommands) {
            Debug.Log("Cannot add a new command in, not enough space");
            continueFunction = false;
        }

        if (continueFunction) {
            // create the new command and add it to the list
            RobotCommand newCommand = mCommandQueue.CreateNewCommandAndButton(command);
            // The real button stays hidden while a temporary copy of CommandUIPrefab, showing the
            // new command's OriginalSprite, flies from the source command to its slot. The copy is
            // then destroyed and the real button is shown.
            newCommand.gameObject.SetActive(false);
            // create a new button that will animate moving into its position
            GameObject buttonObject = SceneUtil.InstantiatePrefabAtTransform(Managers.UI.CommandUIPrefab.gameObject, command.transform.parent, false);
            buttonObject.transform.localScale = new Vector3(1f, 1f, 1f);
            float time = 0f;
            float duration = .25f;

            Vector3 startPos = command.transform.position;
            // CreateNewCommandAndButton has just appended the command, so Count - 1 is its index
            // and this is the slot it was given; when Count becomes 3, the copy flies to slot 2.
            Vector3 destinationPos = mMemorySlotList[mRobotCommandList.Count - 1].transform.position;

            Image buttonImage = buttonObject.GetComponent<Image>();
            if (buttonImage != null) {
                buttonImage.sprite = newCommand.OriginalSprite;
            }

            // With duration 0.25 s at 60 fps, each step adds about 0.0167 s, so the move takes
            // roughly 15 frames. The last time / duration can exceed 1, but Vector3.Lerp clamps
            // it, so the copy ends exactly at the destination.
            while (time < duration) {
                time += Time.deltaTime;
                Vector3 targetLerp = Vector3.Lerp(startPos, destinationPos, time / duration);
                buttonObject.transform.position = targetLerp;
                yield return new WaitForEndOfFrame();
            }

            Destroy(buttonObject);
            newCommand.gameObject.SetActive(true);
            newCommand.TurnHighlightOn(false, false);
        }
    }

    /// <summary>
    /// Key is the selected slot and Value is the command to copy. If the chosen slot is empty, the
    /// copy goes into the first empty slot instead, so the list stays packed with no gaps.
    /// Otherwise the occupant is removed and the copy is created at the slot's position, then every
    /// slot is reassigned.
    /// </summary>
    void ReplaceMemorySlot(KeyValuePair<MemorySlot, RobotCommand> memorySlot) {
        if (memorySlot.Key.mRobotCommand == null) {
            foreach (MemorySlot slot in mMemorySlotList) {
                // replace the first null slot
                if(slot.mRobotCommand == null) {
                    RobotCommand robotCommand = mCommandQueue.CreateNewCommandAndButton(memorySlot.Value);
                    slot.mRobotCommand = robotCommand;
                    slot.mRobotCommand.ChangeSpriteOnFunctionNumber(slot.FunctionNumber);
                    break;
                }
            }
        }
        else {
            // The slot's position among its siblings is used as the list index, so slot order in
            // the hierarchy must match mRobotCommandList order.
            int replacementIndex = memorySlot.Key.transform.GetSiblingIndex();
            if(mMemorySlotList.Contains(memorySlot.Key)) {
                replacementIndex = memorySlot.Key.transform.GetSiblingIndex();
            }

            if (memorySlot.Key.mRobotCommand != null)
            {
                mCommandQueue.RemoveCommand(memorySlot.Key.mRobotCommand);
                // RemoveButton destroys the old button and repacks the slots; its own
                // RemoveCommand call finds nothing, because RemoveCommand does nothing for a
                // command no longer in the list.
                RemoveButton(memorySlot.Key.mRobotCommand, false); 
            }

            // CreateNewCommandAndButton passes the same index to GenerateButton, so both lists
            // gain the copy at replacementIndex; SetSiblingIndex moves the button to the matching
            // place under its parent.
            RobotCommand robotCommand = mCommandQueue.CreateNewCommandAndButton(memorySlot.Value, replacementIndex);
            robotCommand.transform.SetSiblingIndex(replacementIndex);
            memorySlot.Key.mRobotCommand = robotCommand;

            // check to see if there were more slots added after, if so reorganise the memory slots
            ReorganiseMemorySlots();
        }
    }

    /// <summary>
    /// Inserts a copy at the in-between slot's sibling index and pushes later commands down: with
    /// A, B, C and a between slot at index 1 the list becomes A, new, B, C. An index at or past the
    /// end falls back to filling the first empty slot, and nothing happens when the list is full.
    /// </summary>
    void AddMemorySlotBetween(KeyValuePair<MemorySlot, RobotCommand> memorySlot) {
        if (mRobotCommandList.Count >= mMaxNumCommands) {
            Debug.Log("Cannot add a new command in, not enough space");
        }
        else {
            int index = memorySlot.Key.transform.GetSiblingIndex();
            // if the index is outside your list size, theres not enough commands for the between slot to be on your list
            // essentially just replace this  slot then.
            if (index >= mRobotCommandList.Count) {
                foreach (MemorySlot slot in mMemorySlotList) {
                    // replace the first null slot
                    if (slot.mRobotCommand == null) {
                        RobotCommand robotCommand = mCommandQueue.CreateNewCommandAndButton(memorySlot.Value);
                        slot.mRobotCommand = robotCommand;
                        slot.mRobotCommand.ChangeSpriteOnFunctionNumber(slot.FunctionNumber);
                        break;
                    }
                }
            }
            else {
                RobotCommand robotCommand = mCommandQueue.CreateNewCommandAndButton(memorySlot.Value, index);
                robotCommand.transform.SetSiblingIndex(index);
                // check to see if there were more slots added after, if so reorganise the memory slots
                ReorganiseMemorySlots();
            }
        }
    }

    // This method is called when a command is being picked up dragging from the panel. Essentially just removes it properly from everything
    void ButtonPickUp(RobotCommand command) {
        if(mRobotCommandList.Contains(command)) {
            mRobotCommandList.Remove(command);
        }

        // The command leaves the queue as well as this list, so it no longer plays while being
        // dragged.
        if (mCommandQueue.CommandsToRunList.Contains(command)) {
            mCommandQueue.RemoveCommand(command);
        }
      
        // The same clear-then-fill repack as RemoveButton, closing the gap left by the picked-up
        // command.
        foreach (MemorySlot memorySlot in mMemorySlotList) {
            memorySlot.mRobotCommand = null;
        }
        for (int i = 0; i < mRobotCommandList.Count; i++) {
            mMemorySlotList[i].mRobotCommand = mRobotCommandList[i];
        }

        // put the command on top of other UI elements so it follows the finger properly
        command.transform.SetParent(command.transform.parent.parent);
    }

    /// <summary>
    /// Walks the slots in order, giving slot i command i while commands remain and null after that.
    /// With 2 commands and 4 slots, slots 0 and 1 are filled and slots 2 and 3 are cleared.
    /// </summary>
    void ReorganiseMemorySlots() {
        int currentCommandIndex = 0; // index for the commands list
        int numRobotCommands = mRobotCommandList.Count;
        foreach (MemorySlot memorySlot in mMemorySlotList) {
            if (currentCommandIndex >= numRobotCommands) {
                memorySlot.mRobotCommand = null;
            }
            else {
                memorySlot.mRobotCommand = mRobotCommandList[currentCommandIndex];
            }
            currentCommandIndex++;
        }
    }
}

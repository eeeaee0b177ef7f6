/*
 * Holds the shared state for command tile drags: the canvas, the transform dragged tiles are moved
 * under, the memory panels whose grid layouts are sent back or front, and the command list
 * generator picked by the latest slot drop. Start gathers every active in-between memory slot in
 * the scene and hides its image, so those slots only appear while hovered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CommandInputHandlerMaster : MonoBehaviour {

	[SerializeField]
	private Canvas mMainCanvas;
	[SerializeField]
	private CommandListButtonGenerator mCurCommandListButtonGenerator;
	[SerializeField]
	private List<MemoryPanel> mMemoryPanelList;
	[SerializeField]
	private Transform mCommandPriorityTransform;

	[SerializeField]
	private List<MemorySlot> mMemorySlotInBetweenList = new List<MemorySlot>();

	public Canvas MainCanvas
	{
		get { return mMainCanvas; }
	}

	public Transform CommandPriorityTransform {
		get { return mCommandPriorityTransform; }
	}

	// Use this for initialization
	void Start () {
		if (mCommandPriorityTransform == null)
		{
			// A missing transform is only logged; Start carries on.
			Debugger.LogError("Command Priority Transform was not set");
		}

		// FindObjectsOfType returns only active objects, so slots enabled after Start are not
		// collected or hidden.
		MemorySlot[] memorySlots = FindObjectsOfType<MemorySlot>();
		foreach (MemorySlot slot in memorySlots)
		{
			if (slot.IsInBetweenSlot)
			{
				mMemorySlotInBetweenList.Add(slot);
				slot.TurnOnMemorySlotImage(false);
			}
		}
	}

	// Setters and getters

	public void SetCurrentCommandListButtonGenerator(CommandListButtonGenerator commandListButtonGenerator)
	{
		// Set by CommandInputHandler after a drop on a memory slot and read back when a command is
		// dropped on the instruction panel.
		mCurCommandListButtonGenerator = commandListButtonGenerator;
	}

	public CommandListButtonGenerator GetCommandListButtonGenerator()
	{
		return mCurCommandListButtonGenerator;
	}

	// Manage Memory Panel Master references

	public void SetMemoryPanelsGridLayoutToFront()
	{
		// Loops over the inspector list in order; an empty list does nothing.
		foreach(MemoryPanel panel in mMemoryPanelList)
		{
			panel.SetGridLayoutToFront();
		}
	}

	public void SetMemoryPanelsGridLayoutToBack()
	{
		foreach (MemoryPanel panel in mMemoryPanelList)
		{
			panel.SetGridLayoutToBack();
		}
	}
}

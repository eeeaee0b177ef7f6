using UnityEngine;
using System.Collections.Generic;
using UnityLib;

// Specific implementation of LevelBlock that represents an END WIN BLOCK
// There should be 1+ per level, with one being the FINAL

public class WinBlock : LevelBlock
{

    [SerializeField]
    private List<ActivateBlock> mBlocksRequired;

    [SerializeField]
    private LinkedObjectList mExtraEndObjects;

    protected override void Awake()
    {
        base.Awake();

        // The type is forced here, overriding any inspector value.
        mMyBlockType = BlockType.WINBLOCK;
    }

    public override bool CheckWinCondition()
    {

        bool meetsWinCondition = true;

        // An empty list means the block wins on landing. Null entries are logged but do not block
        // a win.
        if (mBlocksRequired.Count > 0)
        {
            // Make sure we have all the blocks required to go to the next level
            foreach (ActivateBlock activateBlock in mBlocksRequired)
            {
                if (activateBlock != null)
                {
                    if (!activateBlock.IsActivated)
                    {
                        meetsWinCondition = false;
                        Debug.Log("Found a block that was not activated yet. Go back and activate it to win");
                    }
                }
                else
                {
                    Debug.LogError("There is an empty Activate block in this win block: " + this.name);
                }
            }
        }
        else
        {
            meetsWinCondition = true;
        }

        // If we win the level, disable the extra end objects
        if (meetsWinCondition && mExtraEndObjects != null)
        {
            mExtraEndObjects.EnableObjects(false);
        }

        return meetsWinCondition;

    }

    /// <summary>
    /// Pass the new mesh, such as the one ReplaceBlockMesh returns. If it has no LinkedObjectList,
    /// the link is cleared and a win disables nothing.
    /// </summary>
    public void RelinkExtraEndObjects(GameObject newMeshObject)
    {
        // Now relink the end objects
        LinkedObjectList tempLinkedObjectList = newMeshObject.GetComponent<LinkedObjectList>();
        if (tempLinkedObjectList != null)
        {
            mExtraEndObjects = tempLinkedObjectList;
        }
        else
        {
            Debug.Log("Could not find a LinkedObjectList on the proved mesh: " + newMeshObject);
            mExtraEndObjects = null;
        }
    }

}

/*
 * Lowers a target block, and any extra listed blocks, by a set number of units when executed.
 */
using UnityEngine;
using System.Collections.Generic;

public class LowerLevelBlockAction : BaseActionHolder
{
    [SerializeField]
    private LevelObject targetBlock;

    [SerializeField]
    private List<LevelObject> mExtraTargetBlocks;

    [SerializeField]
    private int unitsToLowerBy = 1;

	private void Awake()
	{
		if(targetBlock == null)
		{
			Debug.LogError ("Target Block is not set for LowerLevelBlockAction: " + this.name);
		}
	}

    public override void ExecuteAction()
    {
        base.ExecuteAction();
        bool movedABlock = false;

        if(targetBlock != null)
        {
            // Moves the block down by unitsToLowerBy on y. The second argument, 1, is passed for
            // every block.
            targetBlock.ChangeLevelBlockPosition(new Vector3(0, -unitsToLowerBy, 0), 1);
            movedABlock = true;
        }

        foreach (LevelObject levelObject in mExtraTargetBlocks)
        {
            // The main target is skipped here so it is not lowered twice, and null entries are
            // ignored.
            if (levelObject != null && levelObject != targetBlock)
            {
                levelObject.ChangeLevelBlockPosition(new Vector3(0, -unitsToLowerBy, 0), 1);
                movedABlock = true;
            }
        }
    }
}

/*
 * A level block that marks itself as decoration after base setup.
 */
using UnityEngine;

[RequireComponent(typeof(SnapToGrid))]
public class DecorationBlock : LevelBlock
{
    protected override void Awake()
    {
        base.Awake();
		mMyBlockType = BlockType.DECORATION;
    }
}

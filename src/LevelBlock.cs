using UnityEngine;
using System;
using System.Collections.Generic;
using ExtensionMethods;
using UnityLib;
using System.Linq;

/*
    LevelBlock:
    LevelBlocks have inherited classes for each type of block: WinBlock, StartBlock, ActivateBlock, etc.
    These blocks are instantiated from their prefabs, have their fields set in the inspector, and then need to find each other manually.
    Changing this one block's level reset functionality would change all blocks.
    Changing this one block's BlockType also changes all blocks of this inherited class


*/

[RequireComponent(typeof(SnapToGrid))]
public class LevelBlock : LevelObject
{

    /// <summary>
    /// Unity serializes enum fields by their integer value, so renumbering these would change the
    /// type of blocks already saved in scenes and prefabs.
    /// </summary>
    public enum BlockType
    {
        NORMALBLOCK = 0,
        STARTBLOCK = 10,
        WINBLOCK = 20,
        ACTIVATEBLOCK_LOWER = 30,
        ACTIVATEBLOCK_BATTERY = 40,
        DECORATION = 50,
        OBSTACLE_TOGGLE = 60
    }

    [SerializeField]
    protected BlockType mMyBlockType;

    [SerializeField]
    private bool mWinOnLanding = false; // Set this if this block is directly the end block

    [SerializeField]
    private bool mIsWalkable = true; // Set this to false, if we want to 'remove' this block

    [SerializeField]
    private ParticleSystem mParticleSystem;

    [SerializeField]
    private LevelBlockMesh mLevelBlockMesh;

    [SerializeField]
    private List<RobotCommand> mRequestedCommandList;

    // on a level reset allow this object to request a landing
    private bool mCanRequestCommands = true;

    public BlockType MyBlockType
    {
        get { return mMyBlockType; }
    }

    public void SetWalkable(bool walkable)
    {
        mIsWalkable = walkable;
    }
    public bool IsWalkable
    {
        get { return mIsWalkable; }
    }

    public LevelBlockMesh LevelBlockMesh
    {
        get { return mLevelBlockMesh; }
    }

    protected override void Awake()
    {
        base.Awake();

        // Overwrites any inspector value with the component on mMeshObject, which is null if the
        // mesh has none.
        mLevelBlockMesh = mMeshObject.GetComponent<LevelBlockMesh>();
    }

    /// <summary>
    /// Sets a new mesh (and its scripts instead)
    /// These are created through the editor. 
    /// </summary>
    public override GameObject ReplaceBlockMesh(GameObject meshPrefab)
    {

        if (mMeshObject == null)
        {
            Debugger.LogWarning("Mesh Object was null and shouldn't be. Cannot replace block's mesh: " + this.name);
            return null;
        }
        // The replacement is created under the old mesh's parent before the old mesh is destroyed.
        GameObject replacementMesh = SceneUtil.InstantiatePrefabAtTransform(meshPrefab, mMeshObject.transform.parent, true);

        Destroy(mMeshObject);

        mMeshObject = replacementMesh;

        LevelBlockMesh tempLevelBlockMesh = mMeshObject.GetComponent<LevelBlockMesh>();

        // Only a mesh that carries a LevelBlockMesh replaces the stored reference; it is reset at
        // once so it starts on its plain mesh.
        if (tempLevelBlockMesh != null)
        {
            mLevelBlockMesh = tempLevelBlockMesh;
            tempLevelBlockMesh.Reset();
        }

        return replacementMesh;
    }

    public override void CompleteLevelReset()
    {
        base.CompleteLevelReset();

        if (LevelBlockMesh != null)
        {
            LevelBlockMesh.Reset();
        }

        // Each run starts with no pending landing requests.
        mRequestedCommandList.Clear();

        mCanRequestCommands = true;

    }

    protected override void MoveShadow()
    {
        // In AR mode the shadow is left exactly as it is.
        if (Managers.ARManager.ARActivated)
        {
            return;
        }

        if (mShadowObject == null)
        {
            return;
        }

        // Hide the shadow when resting at ground level or far below it
        if ((mCurrentPosition.y <= 0.01f && mCurrentPosition.y >= -0.01f) || mCurrentPosition.y <= -0.5f)
        {
            mIsShadowApproved = false;
            mShadowObject.gameObject.SetActive(false);
            return;
        }

        // currentHeight is the block's grid height; currentParentHeight is this transform's world
        // height.
        float currentHeight = mCurrentPosition.y;
        float currentParentHeight = this.transform.position.y;
        if (mShadowObject == null)
        {
            return;
        }
        // Both probes look one cell back along z. A block at (3,4,5) checks (3,2,4) for the floor
        // and (3,3,4) for the surface.
        Vector3 posBelow = mCurrentPosition + new Vector3(0, -2, -1);
        LevelBlock blockBelow = mSnapToGrid.myGrid.GetLevelBlockFromPosition(posBelow);

        Vector3 posSurface = mCurrentPosition + new Vector3(0, -1, -1);
        LevelBlock floorBlock = blockBelow;
        LevelBlock surfaceBlock = mSnapToGrid.myGrid.GetLevelBlockFromPosition(posSurface);

        // If there is no floor, use the surface as the platform
        if (floorBlock == null)
        {
            floorBlock = surfaceBlock;
        }

        if (floorBlock != null)
        {
            // A shadow is shown only when the floor and surface are the same block. If a floor
            // exists but differs from the surface, the shadow keeps its previous state.
            if (floorBlock == surfaceBlock)
            {
                mShadowObject.transform.SetLocalPositionY(mShadowOriginalLocalPos.y + 0.5f);
                mShadowObject.gameObject.SetActive(true);
                mIsShadowApproved = true;
                mShadowObject.transform.localScale = (mShadowOriginalScale - (mShadowOriginalScale * 0.1f));
            }
        }
        else
        {
            mShadowObject.gameObject.SetActive(true);
            mIsShadowApproved = true;
            Vector3 newScale = mShadowOriginalScale;
            // Scale grows 10% per unit above height 2: height 4 gives 1.2x the original, height 1
            // gives 0.9x.
            newScale += newScale * (currentHeight - 2) * 0.1f;
            // Subtracting the world height keeps the shadow near the same world level however high
            // the block sits.
            mShadowObject.transform.SetLocalPositionY(mShadowOriginalLocalPos.y - currentParentHeight + 1.5f);
            mShadowObject.transform.localScale = newScale;
        }
    }

    public virtual bool CheckWinCondition()
    {
        return mWinOnLanding;
    }

    /// <summary>
    /// A repeated command is ignored, so a command is never registered twice. The listener clears
    /// all requests once any requesting command finishes.
    /// </summary>
    public virtual void RequestLand(RobotCommand requestedCommand)
    {
        Debugger.Log("REquesting landing: " + this.name);

        // If we already requested this command, then return
        if (mRequestedCommandList.Contains(requestedCommand))
        {
            Debugger.Log("Found duplicate request command: " + requestedCommand + "- on block: " + this.name );
            return;
        }

        mRequestedCommandList.Add(requestedCommand);
        requestedCommand.RegisterCommandFinishedListener(ClearRequests);

    }

    public virtual bool CheckRequests()
    {

        // Two or more pending requests mean several commands want this block, so landing is
        // refused. Zero or one is allowed.
        if (mRequestedCommandList.Count > 1)
        {
            Debugger.Log("COuld not go on this block, too many requests");

            return false;
        }

        return true;
    }

    public void TriggerParticles()
    {
        if (mParticleSystem != null)
        {
            mParticleSystem.Play();
        }
    }

    protected void ClearRequests()
    {
        // Unregister before clearing so a later finish of these commands does not call back into
        // this block.
        foreach (RobotCommand robotCommand in mRequestedCommandList)
        {
            robotCommand.UnregisterCommandFinishedListener(ClearRequests);

        }

        mRequestedCommandList.Clear();

        // This function could be called due to a block's win conditiosn requests for landinge failing
        mRequestedCommandList.Clear();

    }

}

/*
 * Keeps a registry of the grid-snapped objects in a level. Level blocks are held as walkable
 * positions, alongside obstacles, start blocks and player positions; RegisterToGrid fills it, and
 * UnRegisterFromGrid or RefreshGrid empty it. Queries such as IsAWalkableVector,
 * FindWalkableVector and GetTopMostLevelBlockFromPosition scan the walkable list, rounding grid
 * coordinates to integers before most comparisons. On Start it lifts every registered block and
 * obstacle 50 units up and drops them back with coroutines: start blocks one at a time, then the
 * other blocks together, then obstacles, and finally it recomputes which blocks may show shadows.
 * It also draws the grid as wire cubes and raises listener events on enable and disable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExtensionMethods;

[ExecuteInEditMode]
public class LevelGrid : MonoBehaviour {
    /// <summary>
    /// One entry per registered level block: its snapper, its LevelBlock, its grid coordinate
    /// curPosition (rewritten on every registration) and the world position the drop-in lands it
    /// on, which after creation only a permanent registration overwrites.
    /// </summary>
    [Serializable]
    public class GridPosition {
        [SerializeField]
        public SnapToGrid gridSnapper;

        [SerializeField]
        public LevelBlock levelBlock;

        [SerializeField]
        public Vector3 curPosition = Vector3.zero;

        [SerializeField]
        public Vector3 originalRealWorldPosition = Vector3.zero;
    }

    
    [SerializeField]
    private List<StartBlock> mStartBlocksList;

    [SerializeField]
    private List<SnapToGrid> mGridObjects;

    [SerializeField]
    private List<GridPosition> mWalkableGridPositionList;

    [SerializeField]
    private List<Obstacle> mObstacleList;

    [SerializeField]
    public bool mAllowEditorSnapping = true;

    public int gridWidth = 10;

    public int gridHeight = 5;

    public int gridDepth = 4;

    public float tileWidth = 1f;

    public float tileHeight = 1f;

    public float tileDepth = 1f;

    public Color gridColor = Color.white;

    /// <summary>
    /// Maps each registered level block's snapper to its last grid coordinate; RegisterToGrid
    /// writes it and UnRegisterFromGrid removes the key.
    /// </summary>
    [SerializeField]
    private Dictionary<SnapToGrid, Vector3> snapList = new Dictionary<SnapToGrid, Vector3>();

    protected event Action OnEnableListener;

    protected event Action OnDisableListener;

    /// <summary>
    /// Columns (grid x and z) that have already had a landing particle during the drop-in, so a
    /// stack of blocks in one column spawns a single particle.
    /// </summary>
    private List<Vector2> mSpawnParticlePositions = new List<Vector2>();

    public List<StartBlock> StartBlocksList {
        get {
            return mStartBlocksList;
        }
    }

    public List<SnapToGrid> GridObjects {
        get {
            return mGridObjects;
        }
    }

    public List<GridPosition> WalkableGridPositionList {
        get {
            return mWalkableGridPositionList;
        }
    }

    public List<Obstacle> ObstacleList {
        get {
            return mObstacleList;
        }
    }

    /// <summary>
    /// Each registered level block is passed to the level manager's ReplaceBlockInCurrentLevel
    /// before the drop-in starts; this step is skipped when there is no level manager.
    /// </summary>
    private void Start() {
        if (Managers.LevelManager != null) {
            foreach (GridPosition gridPosition in WalkableGridPositionList) {
                Managers.LevelManager.ReplaceBlockInCurrentLevel(gridPosition.levelBlock);
            }
        }

        StartCoroutine(DropInAllCubesRandomly());
    }

    private void OnDisable() {
        DispatchOnDisable();
    }

    private IEnumerator DelayedStart() {
        yield return new WaitForSeconds(1f);
        
        StartCoroutine(DropInAllCubesRandomly());
    }

    /// <summary>
    /// Cells extend from the grid's transform position along positive x, y and z, each cube centred
    /// half a tile in; with 1-unit tiles, cell (1,0,2) is centred at (1.5, 0.5, 2.5) from the
    /// origin.
    /// </summary>
    private void OnDrawGizmos() {
        Gizmos.color = gridColor;
        for (int i = 0; i < gridWidth; i++) {
            for (int j = 0; j < gridHeight; j++) {
                for (int k = 0; k < gridDepth; k++) {
                    Gizmos.DrawWireCube(new Vector3(i * tileWidth + tileWidth / 2f, j * tileHeight + tileHeight / 2f, k * tileDepth + tileDepth / 2f) + transform.position, new Vector3(tileWidth, tileHeight, tileDepth));
                }
            }
        }
    }

    private void OnEnable() {
        DispatchOnEnable();
    }

    /// <summary>
    /// Clears the four serialized lists but leaves snapList and each object's stored positions as
    /// they are, so objects only reappear in queries after registering again.
    /// </summary>
    public void RefreshGrid() {
        ObstacleList.Clear();
        WalkableGridPositionList.Clear();
        StartBlocksList.Clear();
        GridObjects.Clear();
    }

    /// <summary>
    /// Everything is first moved 50 units above its resting spot, so nothing shows in place before
    /// its own drop begins.
    /// </summary>
    private IEnumerator DropInAllCubesRandomly() {
        foreach (GridPosition gp in mWalkableGridPositionList) {
            gp.gridSnapper.gameObject.transform.position = gp.originalRealWorldPosition + new Vector3(0f, 50f, 0f);
        }

        foreach (Obstacle obstacleStart in mObstacleList) {
            obstacleStart.transform.position = obstacleStart.mSavedRealWorldPosition + new Vector3(0f, 50f, 0f);
        }

        // Start blocks drop one at a time, each awaited before its player is placed and shown and
        // a start beam is spawned on the block.
        foreach (LevelGrid.GridPosition gp in mWalkableGridPositionList) {
            StartBlock startBlock = gp.gridSnapper.GetComponent<StartBlock>();
            if (startBlock != null) { 
                yield return StartCoroutine(DropInCubeRandomlyCoroutine(gp));

                startBlock.PlayerObject.SetToStartPosition(tileHeight);
                startBlock.ShowPlayer(true);

                UnityLib.SceneUtil.InstantiatePrefabAtTransform(Managers.LevelManager.GetStartBeamInCurrentLevel(), gp.gridSnapper.transform, true);
            }
        }

        // The remaining blocks are launched without waiting, so they fall together, each after its
        // own random delay.
        foreach (LevelGrid.GridPosition gp in mWalkableGridPositionList) {
            if (gp.gridSnapper.GetComponent<StartBlock>() == null) { 
                StartCoroutine(DropInCubeRandomlyCoroutine(gp));
            }
        }

        // DropInAllObstaclesRandomly returns as soon as it has launched the obstacle drops, so
        // shadows are recomputed before the obstacles land. A block landing later turns its shadow
        // on only if EnableRequiredShadows approved it, because EnableShadow does nothing for an
        // unapproved object.
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(DropInAllObstaclesRandomly());

        EnableRequiredShadows();
    }

    /// <summary>
    /// Waits 0 to 0.49 seconds (the integer Random.Range excludes 50), then lerps the block from 50
    /// units above to its rest position over half a second of frame time.
    /// </summary>
    private IEnumerator DropInCubeRandomlyCoroutine(GridPosition gridPosition) {
        float randomDelay = UnityEngine.Random.Range(0, 50) / 100f;
        yield return new WaitForSeconds(randomDelay);

        float timer = 0f;
        float length = .5f;

        Vector3 startPos = gridPosition.originalRealWorldPosition + new Vector3(0f, 50f, 0f);
        while(timer < length) {
            timer += Time.deltaTime;

            Vector3 lerp = Vector3.Lerp(startPos, gridPosition.originalRealWorldPosition, timer / length);
            gridPosition.gridSnapper.gameObject.transform.position = lerp;
            
            yield return new WaitForEndOfFrame();
        }

        gridPosition.gridSnapper.gameObject.transform.position = gridPosition.originalRealWorldPosition;

        // Only the first block to land in an x/z column spawns a particle and switches its shadow
        // on. The particle's height is set to one unit above the grid's own y, not the block's.
        if (CheckIfParticleIsSpawnedAtPosition(gridPosition)) {
            GameObject particleObj = UnityLib.SceneUtil.InstantiatePrefabAtTransform(Managers.LevelManager.GetCurrentEnvironmentSettings().LevelBlockSpawnParticle.gameObject, gridPosition.levelBlock.transform, false);
            particleObj.transform.localPosition = Vector3.zero;
            particleObj.transform.SetPositionY(this.transform.position.y + 1f);

            gridPosition.levelBlock.EnableShadow(true);
        }
    }

    /// <summary>
    /// Starts one drop per obstacle and ends at once, so a caller yielding on this coroutine does
    /// not wait for any landing.
    /// </summary>
    private IEnumerator DropInAllObstaclesRandomly() {
        foreach (Obstacle ob in mObstacleList) {
            
            StartCoroutine(DropObstacleRandomly(ob));
        }

        yield break;
    }

    /// <summary>
    /// Same timing as the block drop, but every obstacle gets a particle and a shadow request, with
    /// no per-column check.
    /// </summary>
    private IEnumerator DropObstacleRandomly(Obstacle obstacle) {
        float randomDelay = UnityEngine.Random.Range(0, 50) / 100f;
        yield return new WaitForSeconds(randomDelay);

        float timer = 0f;
        float length = .5f;

        Vector3 startPos = obstacle.mSavedRealWorldPosition + new Vector3(0f, 50f, 0f);
        while (timer < length) {
            timer += Time.deltaTime;

            Vector3 lerp = Vector3.Lerp(startPos, obstacle.mSavedRealWorldPosition, timer / length);
            obstacle.transform.position = lerp;

            yield return new WaitForEndOfFrame();
        }

        obstacle.transform.position = obstacle.mSavedRealWorldPosition;

        GameObject particleObj = UnityLib.SceneUtil.InstantiatePrefabAtTransform(Managers.LevelManager.GetCurrentEnvironmentSettings().LevelBlockSpawnParticle.gameObject, obstacle.transform, false);
        particleObj.transform.localPosition = Vector3.zero;
        particleObj.transform.SetPositionY(this.transform.position.y + 1f);

        obstacle.EnableShadow(true);
    }

    /// <summary>
    /// Returns true and records the column the first time an x/z pair is seen, and false after
    /// that; y is ignored, so blocks at (2,0,3) and (2,1,3) share one column.
    /// </summary>
    private bool CheckIfParticleIsSpawnedAtPosition(GridPosition gridPosition) {
        Vector2 position = new Vector2(gridPosition.curPosition.x, gridPosition.curPosition.z);
        foreach(Vector2 pos in mSpawnParticlePositions) {
            if (position == pos) {
                return false;
            }
        }

        mSpawnParticlePositions.Add(position);

        return true;
    }

    /// <summary>
    /// One snapper can carry several roles, and each of LevelBlock, Obstacle and CompubotPlayer
    /// that is present is updated. When permanent is true, the saved positions that level resets
    /// return to are overwritten as well as the current ones.
    /// </summary>
    public void RegisterToGrid(Vector3 position, Vector3 realWorldPosition, SnapToGrid snap, bool permanent) {
        LevelBlock levelBlock = snap.GetComponent<LevelBlock>();
        if (levelBlock != null) {
            // Removing and then re-adding moves a block that registers again to the end of
            // mGridObjects.
            if (mGridObjects.Contains(snap)) {
                mGridObjects.Remove(snap);
            }

            snapList[snap] = position;
            if (!mGridObjects.Contains(snap)) {
                mGridObjects.Add(snap);
            }

            if (permanent) {
                levelBlock.mSavedPosition = position;
            }
            levelBlock.mCurrentPosition = position;

            // An existing entry for this snapper is updated in place, and its drop-in world
            // position changes only when permanent is true; a new entry always takes
            // realWorldPosition.
            bool found = false;
            foreach (GridPosition gp in mWalkableGridPositionList) {
                if (gp.gridSnapper == snap) {
                    gp.curPosition = position;
                    if (permanent) {
                        gp.originalRealWorldPosition = realWorldPosition;
                    }

                    gp.levelBlock = levelBlock;
                    found = true;
                }
            }

            if (!found) {
                GridPosition newGridPosition = new GridPosition();
                newGridPosition.curPosition = position;
                newGridPosition.originalRealWorldPosition = realWorldPosition;
                newGridPosition.gridSnapper = snap;
                newGridPosition.levelBlock = levelBlock;

                mWalkableGridPositionList.Add(newGridPosition);
            }
            
            StartBlock startBlock = levelBlock.GetComponent<StartBlock>();
            if (startBlock != null && !mStartBlocksList.Contains(startBlock)) { 
                mStartBlocksList.Add(startBlock);
            }
        }

        Obstacle obstacle = snap.GetComponent<Obstacle>();
        if (obstacle != null) {
            if (permanent) { 
                obstacle.mSavedPosition = position;
            }
            obstacle.mCurrentPosition = position;

            if (!mObstacleList.Contains(obstacle)) {
                mObstacleList.Add(obstacle);
            }
        }

        // For a player, a permanent registration saves the world position and rotation from the
        // snapper's own transform, not from realWorldPosition.
        CompubotPlayer player = snap.GetComponent<CompubotPlayer>();
        if (player != null) {
            if (permanent) {
                player.mSavedPosition = position;
                player.mSavedRealWorldPosition = snap.transform.position;
                player.mSavedOrientation = snap.transform.eulerAngles;
            }

            player.mCurrentPosition = position;
        }
    }

    /// <summary>
    /// Clears the snapper from every list. If several walkable entries share it, only the last one
    /// found is removed. The object's own saved and current positions are left untouched.
    /// </summary>
    public void UnRegisterFromGrid(SnapToGrid snap) {
        if (snapList.ContainsKey(snap)) {
            snapList.Remove(snap);
        }

        if (mGridObjects.Contains(snap)) {
            mGridObjects.Remove(snap);
        }

        GridPosition gridPositionToRemove = null;
        foreach (GridPosition gp in mWalkableGridPositionList) {
            if (gp.gridSnapper == snap) {
                gridPositionToRemove = gp;
            }
        }

        if (gridPositionToRemove != null) {
            mWalkableGridPositionList.Remove(gridPositionToRemove);
        }

        StartBlock startBlock = snap.GetComponent<StartBlock>();
        if (startBlock != null && mStartBlocksList.Contains(startBlock)) {
            mStartBlocksList.Remove(startBlock);
        }

        Obstacle obstacle = snap.GetComponent<Obstacle>();
        if (obstacle != null && mObstacleList.Contains(obstacle)) {
            mObstacleList.Remove(obstacle);
        }
    }

    /// <summary>
    /// The target and each block coordinate are rounded before comparing, and non-walkable blocks
    /// are skipped. With canFall, a block matches when it is in the same column 0 or 1 levels below
    /// the target, as DoVectorsMatch checks.
    /// </summary>
    public bool IsAWalkableVector(Vector3 targetVector, bool canFall) {
        Vector3 newTargetVector = RoundVectorToInt(targetVector);

        foreach (GridPosition gp in mWalkableGridPositionList) {
            if (!gp.levelBlock.IsWalkable) {
                continue;
            }

            Vector3 gridVector = gp.curPosition;
            gridVector = RoundVectorToInt(gridVector);

            if (DoVectorsMatch(gridVector, newTargetVector, canFall)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the rounded coordinate of the first match in list order, or Vector3.zero with a
    /// warning when nothing matches.
    /// </summary>
    public Vector3 FindWalkableVector(Vector3 targetVector, bool canFall) {
        Vector3 newTargetVector = RoundVectorToInt(targetVector);

        foreach (GridPosition gp in mWalkableGridPositionList) {
            if (!gp.levelBlock.IsWalkable) {
                continue;
            }

            Vector3 gridVector = gp.curPosition;
            gridVector = RoundVectorToInt(gridVector);

            if (DoVectorsMatch(gridVector, newTargetVector, canFall)) {
                return gridVector;
            }
        }

        Debug.LogWarning("Could not find a walkable vector with the given vector");

        return Vector3.zero;
    }

    /// <summary>
    /// Returns the offset from the rounded target to the first matching block: with canFall, target
    /// (2,3,1) and block (2,2,1) give (0,-1,0). The result is zero both for a same-height match and
    /// when nothing matches.
    /// </summary>
    public Vector3 FindWalkableDirection(Vector3 targetVector, bool canFall) { 
        Vector3 newTargetVector = RoundVectorToInt(targetVector);

        foreach (GridPosition gp in mWalkableGridPositionList) {
            if (!gp.levelBlock.IsWalkable) {
                continue;
            }

            Vector3 gridVector = gp.curPosition;
            gridVector = RoundVectorToInt(gridVector);

            if (DoVectorsMatch(gridVector, newTargetVector, canFall)) {
                return gridVector - newTargetVector;
            }
        }

        Debug.LogWarning("Could not find a walkable vector with the given vector");

        return Vector3.zero;
    }

    /// <summary>
    /// Compares curPosition exactly, without rounding, and returns the first match in list order or
    /// null.
    /// </summary>
    public LevelBlock GetLevelBlockFromPosition(Vector3 currentPosition) {

        foreach (GridPosition gp in WalkableGridPositionList) {
            if (gp.curPosition == currentPosition) {
                return gp.levelBlock;
            }
        }

        return null;
    }

    /// <summary>
    /// Picks the block with the highest y among blocks whose x and z equal currentPosition's
    /// exactly; with checkOnlyBlocksUnder, only blocks at or below currentPosition.y count.
    /// Candidates' curPosition is compared with the held block's mCurrentPosition, and
    /// RegisterToGrid sets both to the same value. Returns null for an empty column.
    /// </summary>
    public LevelBlock GetTopMostLevelBlockFromPosition(Vector3 currentPosition, bool checkOnlyBlocksUnder) {
        LevelBlock flaggedLevelBlock = null;
        foreach (GridPosition gp in WalkableGridPositionList) {
            if (gp.curPosition.x == currentPosition.x && gp.curPosition.z == currentPosition.z) {
                if (checkOnlyBlocksUnder) {
                    if (currentPosition.y >= gp.curPosition.y) {
                        
                        if (flaggedLevelBlock != null) {
                            if (gp.curPosition.y > flaggedLevelBlock.mCurrentPosition.y) {
                                flaggedLevelBlock = gp.levelBlock;
                            }
                        } else {
                            flaggedLevelBlock = gp.levelBlock;
                        }
                    }
                } else {

                    if (flaggedLevelBlock != null) {
                        if (gp.curPosition.y > flaggedLevelBlock.mCurrentPosition.y) {
                            flaggedLevelBlock = gp.levelBlock;
                        }
                    } else {
                        flaggedLevelBlock = gp.levelBlock;
                    }
                }
            }
        }

        return flaggedLevelBlock;
    }

    /// <summary>
    /// curPosition is restored from the snapper's SavedOriginalPos, while each block and obstacle
    /// restores its own positions in CompleteLevelReset.
    /// </summary>
    public void ResetPosition() {
        foreach (GridPosition gp in WalkableGridPositionList) {
            gp.curPosition = gp.gridSnapper.SavedOriginalPos;
            gp.gridSnapper.ReturnToOriginalPositionOnGrid();
            gp.levelBlock.CompleteLevelReset();
        }
        
        foreach (Obstacle ob in mObstacleList) {
            ob.CompleteLevelReset();
        }
    }

    public void EnableBlockShadows(bool enabled) {
        foreach (GridPosition gp in WalkableGridPositionList) {
            gp.levelBlock.EnableShadow(enabled);
        }
    }

    /// <summary>
    /// Selection sort on a copy: each pass takes the lowest PlayerNum left, so numbers 3, 1, 2 come
    /// out as 1, 2, 3. On a tie the earlier block in the list is kept and a warning is logged.
    /// </summary>
    public List<StartBlock> GetOrderedStartBlockList() {
        List<StartBlock> tempList = new List<StartBlock>();
        List<StartBlock> finalList = new List<StartBlock>();

        foreach(StartBlock block in StartBlocksList) {
            tempList.Add(block);
        }

        while(finalList.Count != StartBlocksList.Count) {
            int lowestNum = 999;
            StartBlock nextProspect = null;
            foreach(StartBlock block in tempList) {
                if (block.PlayerNum < lowestNum) {
                    lowestNum = block.PlayerNum;
                    nextProspect = block;
                } else if(block.PlayerNum == lowestNum) {
                    Debug.LogWarning("THere are two start blocks with the same player number, please specify a different number for one of them");
                }
            }

            finalList.Add(nextProspect);
            tempList.Remove(nextProspect);
        }

        tempList.Clear();

        return finalList;
    }

    /// <summary>
    /// Lights the blocks in the same rounded x/z column at or below the rounded height of position;
    /// blocks without a mesh are skipped.
    /// </summary>
    public void HighlightLevelBlocksInColumn(Vector3 position) {
        List<LevelBlock> levelBlockList = new List<LevelBlock>();

        Vector3 vectorPos = RoundVectorToInt(position);

        foreach (GridPosition gp in mWalkableGridPositionList) {
            Vector3 currentPos = RoundVectorToInt(gp.levelBlock.mCurrentPosition);

            if (currentPos.x == vectorPos.x && currentPos.z == vectorPos.z && currentPos.y <= vectorPos.y) {
                levelBlockList.Add(gp.levelBlock);
            }
        }

        foreach (LevelBlock block in levelBlockList) {
            if (block.LevelBlockMesh != null) {
                block.LevelBlockMesh.ActivateGlowObject();
            }
        }
    }

    /// <summary>
    /// Mathf.RoundToInt sends .5 to the even neighbour, so 2.5 becomes 2 and 3.5 becomes 4.
    /// </summary>
    private Vector3 RoundVectorToInt(Vector3 vectorToRound) {
        Vector3 returnVector = vectorToRound;

        returnVector.x = Mathf.RoundToInt(returnVector.x);
        returnVector.y = Mathf.RoundToInt(returnVector.y);
        returnVector.z = Mathf.RoundToInt(returnVector.z);

        return returnVector;
    }

    /// <summary>
    /// a is the block and b the target. With ignoreHeightDownwards, the block must be in the same
    /// column and b.y - a.y must lie in [0, 2); for rounded values that means 0 or 1, so target y 3
    /// matches blocks at y 3 or 2, but not y 1 or 4.
    /// </summary>
    private bool DoVectorsMatch(Vector3 a, Vector3 b, bool ignoreHeightDownwards) {
        if (ignoreHeightDownwards) {
            if (b.y - a.y >= 0f && b.y - a.y < 2f && a.x == b.x && a.z == b.z) {
                return true;
            }

            return false;
        } else {
            if (a.x == b.x && a.z == b.z && a.y == b.y) {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// First turns off and withdraws approval for every block's shadow, then approves and enables
    /// only the top block of each occupied column. Approval must come before enabling, because
    /// EnableShadow ignores unapproved objects.
    /// </summary>
    private void EnableRequiredShadows() {
        List<LevelBlock> topMostList = new List<LevelBlock>();
        foreach (GridPosition gp in mWalkableGridPositionList) {
            LevelBlock block = GetTopMostLevelBlockFromPosition(gp.levelBlock.mCurrentPosition, false);
            if (topMostList.Contains(block) == false && block != null) {
                topMostList.Add(block);
            }

            gp.levelBlock.EnableShadow(false);
            gp.levelBlock.ApproveShadow(false);
        }

        foreach (LevelBlock block in topMostList) {
            block.ApproveShadow(true);
            block.EnableShadow(true);
        }
    }

    public void RegisterOnEnableListener(Action listener) {
        OnEnableListener += listener;
    }

    public void UnregisterOnEnableListener(Action listener) {
        OnEnableListener -= listener;
    }

    /// <summary>
    /// Returns early when no listener is registered; OnEnable and OnDisable call these dispatchers.
    /// </summary>
    protected void DispatchOnEnable() {
        if (OnEnableListener == null) {
            return;
        }

        OnEnableListener();
    }

    public void RegisterOnDisableListener(Action listener) {
        OnDisableListener += listener;
    }

    public void UnregisterOnDisableListener(Action listener) {
        OnDisableListener -= listener;
    }

    protected void DispatchOnDisable() {
        if (OnDisableListener == null) {
            return;
        }
        
        OnDisableListener();
    }
}

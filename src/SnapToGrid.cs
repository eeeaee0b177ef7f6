/*
 * Snaps an object to the centres of a LevelGrid's cells, in edit mode as well as play, and
 * registers it with the grid under a cell coordinate. Awake finds a grid when none is assigned and
 * makes a permanent registration that records the cell coordinate, the original cell and the
 * snapped position. Later non-permanent calls take the cell from the object's LevelObject and
 * notify listeners added through the register methods. OnDestroy unregisters the object from the
 * grid.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SnapToGrid : MonoBehaviour
{
    public LevelGrid      myGrid;
    protected event System.Action onPositionAdjust;

    Vector3 savedOriginalPos = Vector3.zero;
    Vector3 gridPosition = Vector3.zero;
    Vector3 localRealWorldPosition = Vector3.zero;

    #region properties
    public Vector3 SavedOriginalPos
    {
        get { return savedOriginalPos; }
    }
    public Vector3 GridPosition
    {
        get { return gridPosition; }
    }
    public Vector3 LocalRealWorldPosition
    {
        get { return localRealWorldPosition; }
    }
    #endregion

    void Awake()
    {
        if (myGrid == null) myGrid = FindObjectOfType<LevelGrid>();

        // Position relative to the grid origin; AdjustPosition adds the origin back after
        // snapping.
        Vector3 localPosition = this.transform.position - myGrid.transform.position;
        AdjustPosition(localPosition, true);
    }

    void OnEnable()
    {
    }

    void Update () 
    {
    }

    void OnDestroy()
    {
        if (myGrid != null) myGrid.UnRegisterFromGrid (this);
    }

    public void AdjustPosition(Vector3 realignedPosition, bool permanentRegistration, Vector3 savedAdjustedPosition = default(Vector3))
    {
        Vector3 offset = new Vector3(.5f, .5f, .5f);

        // Each axis is shifted down by half a unit, floored to a tile multiple, then shifted by
        // the grid origin and the half unit back, which gives cell centres. Example with tile
        // width 1 and the grid at x = 0: 2.3 gives floor(1.8) = 1, so 1.5; 2.7 gives floor(2.2) =
        // 2, so 2.5.
        float xPos =  Mathf.Floor((realignedPosition.x - offset.x) / myGrid.tileWidth) * myGrid.tileWidth + myGrid.transform.position.x + offset.x;
        float yPos =  Mathf.Floor((realignedPosition.y - offset.y) / myGrid.tileHeight) * myGrid.tileHeight + myGrid.transform.position.y + offset.y;
        float zPos =  Mathf.Floor((realignedPosition.z - offset.z) / myGrid.tileDepth) * myGrid.tileDepth + myGrid.transform.position.z + offset.z;

        Vector3 adjustedPosition = new Vector3(xPos, yPos, zPos);

        if (permanentRegistration)
        {
            // Cell index recovered from the snapped value, e.g. (1.5 - 0.5) / 1 = 1.
            this.gridPosition = new Vector3((xPos - offset.x) / myGrid.tileWidth , (yPos - offset.y) / myGrid.tileHeight,  (zPos - offset.z) / myGrid.tileDepth);
            this.savedOriginalPos = this.gridPosition;
            this.localRealWorldPosition = adjustedPosition;
        }
        else
        {
            if (gameObject.GetComponent<LevelObject>()) this.gridPosition = gameObject.GetComponent<LevelObject>().mCurrentPosition;
            DispatchOnPositionAdjust();
        }

        // A nonzero savedAdjustedPosition shifts the chosen cell coordinate; the default zero
        // vector leaves it unchanged.
        if (savedAdjustedPosition != Vector3.zero) this.gridPosition += savedAdjustedPosition;

        myGrid.RegisterToGrid(gridPosition, adjustedPosition, this, permanentRegistration);

        transform.position = adjustedPosition;
    }

    public void ReturnToOriginalPositionOnGrid() 
    {
        // Restores the snapped position recorded at permanent registration.
        transform.localPosition = localRealWorldPosition;
    }

    public void RegisterOnPositionAdjustListener(System.Action listener) {
        onPositionAdjust += listener;
    }

    public void UnregisterOnPositionAdjustListener(System.Action listener) {
        onPositionAdjust -= listener;
    }

    protected void DispatchOnPositionAdjust() {
        if (onPositionAdjust != null) onPositionAdjust();
    }
}

/*
 * Sizes the cells of the sibling GridLayoutGroup so the tiles fill the constrained axis, and
 * resizes the container along the other axis to fit all children. The tile aspect ratio comes from
 * the first child's LayoutElement preferred size. Update redoes the layout when the child count or
 * the constrained dimension changes, and on every frame in the editor. Spacing is scaled by how
 * much the grid size changed, and can optionally be adjusted once at start for screens whose
 * aspect ratio differs from the target.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(GridLayoutGroup))]
public class GridLayoutScaler : MonoBehaviour
{
	[SerializeField] bool doInitialSpacing = false;
	[SerializeField] int targetScreenSizeX = 1024;
	[SerializeField] int targetScreenSizeY = 768;
	private int gridElementCount;
	/// <summary>
	/// Rect height (vertical start axis) or width (horizontal start axis) at the last layout. It
	/// stays 0 until the first layout, which makes SetSpacing skip scaling.
	/// </summary>
	private float previousGridSize;
	private GridLayoutGroup gridLayoutGroup;
	
	
	void Awake() {
		gridLayoutGroup = GetComponent<GridLayoutGroup>();
	}
	
	
	void Start() {
		
		// In edit mode Start does nothing, so the initial spacing only applies in play mode.
		if( !Application.isPlaying ) {
			return;
		}
		
		if( doInitialSpacing ) {
			SetSpacingInitial();
			UpdateGridLayout();
		}
	}
	
	void Update ()
	{
		// Application.isEditor is also true while playing inside the editor, so there the layout
		// is recomputed every frame.
		if( Application.isEditor ||
		   transform.childCount != gridElementCount ||
		   ( GetComponent<GridLayoutGroup>().startAxis == GridLayoutGroup.Axis.Vertical && GetComponent<RectTransform>().rect.height != previousGridSize ) ||
		   ( GetComponent<GridLayoutGroup>().startAxis == GridLayoutGroup.Axis.Horizontal && GetComponent<RectTransform>().rect.width != previousGridSize ) ) {
			
			UpdateGridLayout();
		}
		
		// Recorded after the check, so the next frame compares against this frame's count.
		gridElementCount = transform.childCount;
	}

	void UpdateGridLayout()
	{
		if( transform.childCount > 0 )
		{
			// Only the first child is checked, and its preferred size sets the aspect ratio of
			// every cell.
			if( transform.GetChild( 0 ).GetComponent<LayoutElement>() == null ) {
				Debug.LogWarning( "Grid tiles must have Layout Elements with preferred width and height!" );
				return;
			}

			// get aspect ratio of tiles.
			var width = transform.GetChild( 0 ).GetComponent<LayoutElement>().preferredWidth;
			var height = transform.GetChild( 0 ).GetComponent<LayoutElement>().preferredHeight;
			var tileAspectRatio = width / height;

			// get the constrained dimension amount of tiles.
			var constraintAmount = GetComponent<GridLayoutGroup>().constraintCount > 0 ? GetComponent<GridLayoutGroup>().constraintCount : 1;
			var variableCount = Mathf.CeilToInt( (float)transform.childCount / (float)constraintAmount );

			// Setup a square cell (based off the constraint dimension)
			if( GetComponent<GridLayoutGroup>().startAxis == GridLayoutGroup.Axis.Vertical ) {
				// Set Cell Size
				SetSpacing( GetComponent<RectTransform>().rect.height );
				var cellHeight = GetComponent<RectTransform>().rect.height / (float)( constraintAmount );
				// Spacing between cells is shared out. Example: height 300, 3 rows and spacing 15
				// give 100 - 2*5 = 90 per cell.
				cellHeight -= ( constraintAmount - 1 ) * ( GetComponent<GridLayoutGroup>().spacing.y / (float)constraintAmount );
				var cellWidth = cellHeight * tileAspectRatio;
				Vector2 cellSize = new Vector2( cellWidth, cellHeight );
				GetComponent<GridLayoutGroup>().cellSize = cellSize;

				// Set container width
				GetComponent<RectTransform>().SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, variableCount * cellSize.x + ( variableCount > 0 ? variableCount - 1 : 0 ) * GetComponent<GridLayoutGroup>().spacing.x );
				previousGridSize = GetComponent<RectTransform>().rect.height;
			} else {
				// Set Cell Size
				SetSpacing( GetComponent<RectTransform>().rect.width );
				float cellWidth = GetComponent<RectTransform>().rect.width / (float)( constraintAmount );
				cellWidth -= ( constraintAmount - 1 ) * ( GetComponent<GridLayoutGroup>().spacing.x / (float)constraintAmount );
				float cellHeight = cellWidth / tileAspectRatio;
				Vector2 cellSize = new Vector2( cellWidth, cellHeight );
				GetComponent<GridLayoutGroup>().cellSize = cellSize;
				
				// Set container height
				GetComponent<RectTransform>().SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, variableCount * cellSize.y + ( variableCount > 0 ? variableCount - 1 : 0 ) * GetComponent<GridLayoutGroup>().spacing.y );
				previousGridSize = GetComponent<RectTransform>().rect.width;
			}
		}
	}

	void SetSpacing( float gridSize )
	{
		// Example: if the grid grows from 300 to 450, spacing is multiplied by 1.5.
		if( previousGridSize > 0 && gridSize != previousGridSize ) {
			var ratio = gridSize / previousGridSize;
			GetComponent<GridLayoutGroup>().spacing = new Vector2( GetComponent<GridLayoutGroup>().spacing.x * ratio, GetComponent<GridLayoutGroup>().spacing.y * ratio );
		}
	}

	void SetSpacingInitial()
	{
		if( targetScreenSizeX != Screen.width || targetScreenSizeY != Screen.height ) {
			var targetAspectRatio = (float)targetScreenSizeX / (float)targetScreenSizeY;
			var screenAspectRatio = (float)Screen.width / (float)Screen.height;
			// Example: a 1024x768 target (1.333) on a 16:9 screen (1.778) gives a ratio of about
			// 1.333, so spacing shrinks to about three quarters.
			var scaleRatio = screenAspectRatio / targetAspectRatio;

			var newSpacingX = gridLayoutGroup.spacing.x / scaleRatio;
			var newSpacingY = gridLayoutGroup.spacing.y / scaleRatio;

			gridLayoutGroup.spacing = new Vector2( newSpacingX, newSpacingY );
		}
	}

}

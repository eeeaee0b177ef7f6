/*
 * Lays out the nine child pieces of a nine-slice frame inside boundingRect, in local coordinates.
 * Corners keep their mesh size, edges stretch along one axis, and the centre stretches along both.
 * Start reads the mesh height of L and the mesh width of B, which the stretch factors divide by.
 * LateUpdate enforces the minimum size and then sets minimum width and height to the summed corner
 * sizes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Scale9Grid : MonoBehaviour {
	public Rect boundingRect = new Rect(0,0,1,1);

	public GameObject TL, T, TR, L, C, R, BL, B, BR;
	
	Rect lastFrameRect;
	float lHeight;
	float bWidth;

	public float minWidth;
	public float minHeight;
	
	float blWidth, blHeight;
	float trWidth, trHeight;

	void Start ()
	{
		lastFrameRect = new Rect(0,0,0,0);
		lHeight = L.GetComponent<MeshFilter>().sharedMesh.bounds.size.y;
		bWidth = B.GetComponent<MeshFilter>().sharedMesh.bounds.size.x;
	}

    public void LateUpdate()
    {
		// minWidth and minHeight are rewritten from the corner sizes once the layout below has
		// run. From then on, this clamp keeps room for two corners.
		if (boundingRect.width < minWidth)
		{
			boundingRect.width = minWidth;
		}
		
		if (boundingRect.height < minHeight)
		{
			boundingRect.height = minHeight;
		}
        
        if (lastFrameRect != boundingRect)
        {
            // The object's rotation is set to identity while the corner mesh sizes are read and
            // restored right after.
            Quaternion savedRotation = transform.rotation;
            transform.rotation = Quaternion.identity;
            
            blWidth = BL.GetComponent<MeshFilter>().sharedMesh.bounds.size.x;
            blHeight = BL.GetComponent<MeshFilter>().sharedMesh.bounds.size.y;
            
            trWidth = TR.GetComponent<MeshFilter>().sharedMesh.bounds.size.x;
            trHeight = TR.GetComponent<MeshFilter>().sharedMesh.bounds.size.y;
            
            transform.rotation = savedRotation;
            
            minWidth = blWidth + trWidth;
            minHeight = blHeight + trHeight;
            
            float xPos = boundingRect.x;
            float yPos = boundingRect.y;
            float zPos = 0;
            
            // The stretch factor is the span left between the corners divided by the edge mesh's
            // size. Width 10 with corners 2 wide each and B 1 wide gives 6.
            float horizScale = (boundingRect.width - blWidth - trWidth) / bWidth;
            float vertScale = (boundingRect.height - blHeight - trHeight) / lHeight;
            
            BL.transform.localPosition = new Vector3(xPos, yPos, zPos);
            
            L.transform.localPosition = new Vector3(xPos, yPos + blHeight, zPos);
            L.transform.localScale = new Vector3(1, vertScale, 1);
            
            // TL and BR are placed using the bottom-left corner's size, while TR uses its own
            // size.
            TL.transform.localPosition = new Vector3(xPos, yPos + boundingRect.height - blHeight, zPos);
            
            B.transform.localPosition = new Vector3(xPos + blWidth, yPos, zPos);
            B.transform.localScale = new Vector3(horizScale, 1, 1);
            
            C.transform.localPosition = new Vector3(xPos + blWidth, yPos + blHeight, zPos);
            C.transform.localScale = new Vector3(horizScale, vertScale, 1);
            
            T.transform.localPosition = new Vector3(xPos + blWidth, yPos + boundingRect.height - blHeight, zPos);
            T.transform.localScale = new Vector3(horizScale, 1, 1);
            
            BR.transform.localPosition = new Vector3(xPos + boundingRect.width - blWidth, yPos, zPos);
            
            R.transform.localPosition = new Vector3(xPos + boundingRect.width - blWidth, yPos + blHeight, zPos);
            R.transform.localScale = new Vector3(1, vertScale, 1);
            
            TR.transform.localPosition = new Vector3(xPos + boundingRect.width - trWidth, yPos + boundingRect.height - trHeight, zPos);
        }
    }
}

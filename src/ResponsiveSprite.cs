using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(ResponsiveUIRect))]
[ExecuteInEditMode]
public class ResponsiveSprite : MonoBehaviour
{
	public bool update; //Fore the sprite to update

	private SpriteRenderer spriteRenderer;
	private ResponsiveUIRect uiRect;
	
	private void SetPosition()
	{
		Sprite mySpriteAsset = this.spriteRenderer.sprite;
		
		//We need to ensure we have a sprite asset before we do anything else.
		if (mySpriteAsset == null)
		{
			return;
		}
		
		var spriteRect = mySpriteAsset.bounds;
		Rect pixelRect = uiRect.getWorldRect();
		
		var unitWidth = spriteRect.size.x;
		var unitHeight = spriteRect.size.y;
		
		// Scale is world size over sprite size. A rect 4 units wide on a sprite 2 units wide gives
		// an x scale of 2.
		var targetWidth = pixelRect.width / unitWidth;
		var targetHeight = pixelRect.height / unitHeight;
		
		//We need to detatch from the parent first otherwise we get undesired scaling.
		var parent = transform.parent;
		this.gameObject.transform.parent = null;
		
		//Update this componnent
		transform.localScale = new Vector3(targetWidth, targetHeight, 1f);
		
		//reset the parent
		this.gameObject.transform.parent = parent;
		
		//Update my position
		transform.position = new Vector3(pixelRect.x, pixelRect.y, uiRect.worldDepth);
	}
	
	private void Awake ()
	{
		this.spriteRenderer = this.GetComponent<SpriteRenderer>();
		this.uiRect = this.GetComponent<ResponsiveUIRect>();
	}
	
	private void Start ()
	{
		SetPosition();
	}
	
	private void Update ()
	{
		// In play mode the layout is computed only once, in Start.
		if(!Application.isPlaying && update)
		{
			SetPosition();
		}
	}
}

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityLib;

public class Gallery : SceneViewController
{
	#region Serialized Fields
	[SerializeField]
	private Image currentImage;

	[SerializeField]
	private Image noImagesBG;
	#endregion

	#region Private Fields
	private Sprite currentSprite;
	private Dictionary<string, Sprite> spriteList;
	private string currentPhoto;

	private PhotoFileManager photoManager;
	#endregion

	#region MonoBehavior
	/// <summary>
	/// Check for things such as asserting non-optional things in Unity Inspector are not null.
	/// </summary>
	private void VerifySerialization()
	{
		if (currentImage == null) {
			Debug.LogError("Current Image is not set");
		}

		if( noImagesBG == null) {
			Debug.LogError("No Images Sprite is not set");
		}
	}

	/// <summary>
	/// Use this for initialization
	/// </summary>
	protected override void Awake()
	{
		//must call parent first
		base.Awake();
		VerifySerialization();
	}

	/// <summary>
	/// A fresh sprite cache is made on every load. With no photos, the empty background is shown
	/// and no sprite is created.
	/// </summary>
	protected override void PreLoad(SceneConfig config, System.Action preLoadCompleteCallback)
	{
		base.PreLoad(config, preLoadCompleteCallback);

		spriteList = new Dictionary<string, Sprite>();

		photoManager = Managers.PhotoFile;
		photoManager.LoadPhotoList();

		if (!photoManager.HasPhotos ()) {
			noImagesBG.gameObject.SetActive (true);
			return;
		}
		noImagesBG.gameObject.SetActive (false);
			
		// If the first photo's file cannot be loaded, currentSprite keeps its previous value,
		// which is null on a fresh component.
		CreateSprite(photoManager.GoToFirstPhotoName());
		currentImage.sprite = currentSprite;
	}

	protected override void PreUnload(System.Action preUnloadCompleteCallback)
	{
		base.PreUnload(preUnloadCompleteCallback);
	}

	private void CreateSprite(string fileName)
	{
		Texture2D texture = photoManager.LoadPhoto (fileName);

		if( texture == null ) {
			Debug.LogWarning("Cannot create photo texture as photo file does not exist");
			return;
		}
		int width = texture.width;
		int height = texture.height;

		// The sprite covers the whole texture and is pivoted at its centre.
		currentSprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
		// Dictionary.Add throws on a duplicate name. Callers reach this only for names not yet
		// cached.
		spriteList.Add (fileName, currentSprite);
	}

	/// <summary>
	/// Must run before the photo manager moves on, because the current photo name is the cache key.
	/// Since every navigation unloads first, the cache holds at most one sprite. Only the Sprite is
	/// destroyed here; the texture is left to UnloadUnusedAssets.
	/// </summary>
	private void UnloadCurrentSprite() 
	{
		string photoName = photoManager.GetCurrentPhotoName ();

		if( photoName == null ) {
			Debug.LogWarning("Cannot find photo with this name: " + photoName);
			return;
		}

		if (spriteList.ContainsKey (photoName)) {

			//remove the sprite from our dictionary and from the resources on the device
			spriteList.Remove (photoName);
			Destroy(currentSprite);

			currentSprite = null;

			//unload everything that we can to free up memory (hopefully help with memory issues)
			System.GC.Collect ();
			Resources.UnloadUnusedAssets ();
		}
	}

	private void SetCurrentImage(string photoName)
	{
		if (photoName == null) {
			Debug.LogWarning ("Cannot find photo with this name: " + photoName);
			return;
		}

		if (spriteList.ContainsKey (photoName)) {
			currentSprite = spriteList [photoName];
			currentImage.sprite = currentSprite;
		} else {
			CreateSprite(photoName);
			currentImage.sprite = currentSprite;
		}

	}
	#endregion

	#region UIMethods
	/// <summary>
	/// Callback triggered by the next button.
	/// </summary>
	public void NextButton()
	{
		//first unload the sprite for the picture that were currently on
		UnloadCurrentSprite ();

		//get the next photo name in line
		string photoName = photoManager.GoToNextPhotoName ();
		SetCurrentImage (photoName);
	}


	/// <summary>
	/// Callback triggered by the previous button.
	/// </summary>
	public void PrevButton()
	{
		//first unload the sprite for the picture that were currently on
		UnloadCurrentSprite ();

		//get the last photo name in line
		string photoName = photoManager.GoToPrevPhotoName ();
		SetCurrentImage (photoName);
	}

	/// <summary>
	/// Callback triggered by the delete button.
	/// </summary>
	public void DeleteButton()
	{
		//first unload the sprite for the picture that were currently on
		UnloadCurrentSprite ();

		//delete the current photo, this will move us to the next photo in the list automatically
		photoManager.DeleteCurrentPhoto ();

		// Unloading came before the delete because the deleted photo's name was still current
		// then.
		if (!photoManager.HasPhotos ()) {
			noImagesBG.gameObject.SetActive (true);
			return;
		}

		//then get the new current photo and set our workspace
		string photoName = photoManager.GetCurrentPhotoName ();
		SetCurrentImage (photoName);
	}
	#endregion
}

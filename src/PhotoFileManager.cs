/*
 * Keeps an in-memory list of PNG file names from the robot icons folder and a wrapping cursor over
 * it for stepping through photos. Start creates the folder if needed and fills the list; the Go
 * methods move the cursor and return a name, LoadPhoto reads a name into a texture, and deleting
 * removes both file and entry.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class PhotoFileManager : MonoBehaviour {
	
	public List<string> photoFilesList;
	/// <summary>
	/// Shared cursor for all Go methods and DeleteCurrentPhoto; WrapCurrentPhotoIndex keeps it
	/// inside the list.
	/// </summary>
	private int currentPhotoIndex;
	
	
	public const int MaxNumFiles = 15;
	public const string PhotoExtension = ".png";

	// Use this for initialization
	void Start () {

		string folderPath = FileIOConstants.GetRobotIconsFolderPath();
		if (!Directory.Exists(folderPath)) {
			Directory.CreateDirectory(folderPath);
		}

		LoadPhotoList();
	}

	public void LoadPhotoList()
	{
		photoFilesList.Clear();

		DirectoryInfo dir = new DirectoryInfo(FileIOConstants.GetRobotIconsFolderPath());
		FileInfo[] info = dir.GetFiles("*.*");
	
		for (int i=0; i<info.Length; i++)
		{
			// Exact, case-sensitive comparison, so a file ending in .PNG is not listed.
			if (info[i].Extension == PhotoExtension)
			{
				photoFilesList.Add(info[i].Name);
			}
		}
	}

	public void AddPhotoToList(string fileName)
	{
		// Appends without checking the disk or duplicates.
		photoFilesList.Add(fileName);
	}

	public string GoToFirstPhotoName()
	{
		if (!HasPhotos())
		{
			return null;
		}

		currentPhotoIndex = 0;
		return photoFilesList[0];
	}

	public string GoToNextPhotoName()
	{
		if (!HasPhotos())
		{
			return null;
		}
		currentPhotoIndex ++;
		// With three photos, index 2 steps to 3 and wraps to 0; stepping back from 0 gives -1,
		// which wraps to 2.
		WrapCurrentPhotoIndex();

		return photoFilesList[currentPhotoIndex];
	}

	public string GoToPrevPhotoName()
	{
		if (!HasPhotos())
		{
			return null;
		}
		currentPhotoIndex --;
		WrapCurrentPhotoIndex();

		return photoFilesList[currentPhotoIndex];
	}

	public string GetCurrentPhotoName()
	{		
		if (!HasPhotos())
		{
			Debug.LogWarning("No photos are available");
			return null;
		}
		// Re-wrapped here because the list may have shrunk since the cursor last moved.
		WrapCurrentPhotoIndex();
		return photoFilesList[currentPhotoIndex];
	}

	public Texture2D LoadPhoto(string fileName)
	{
		string photoPath = FileIOConstants.GetRobotIconsFolderPath() + "/" + fileName;
		Texture2D texture = null;

		if (File.Exists(photoPath))
		{
			byte[] bytes = File.ReadAllBytes(photoPath);
			// Need these numbers to match aspect ratio 4 : 3. Set to default PAL Size
			texture = new Texture2D(256,192, TextureFormat.RGBA32, false);
			texture.LoadImage(bytes);
		}
		else
		{
			Debug.LogWarning("File does not exist");
		}

		return texture;
	}

	public void DeleteCurrentPhoto()
	{
		if (!HasPhotos())
		{
			return;
		}
		DeletePhoto(photoFilesList[currentPhotoIndex]);
	}

	private void DeletePhoto(string fileName)
	{
		string photoPath = FileIOConstants.GetRobotIconsFolderPath() + "/" + fileName;
		if (File.Exists(photoPath))
		{
			Debug.Log("Deleting File: " + photoPath);
			File.Delete(photoPath);
			if (photoFilesList.Contains(fileName))
			{
				photoFilesList.Remove(fileName);
				// Deleting the last of three at index 2 leaves two names, so the cursor wraps to
				// 0.
				WrapCurrentPhotoIndex();
			}
			else
			{
				Debug.LogWarning("PhotoFileList does not contain file: " + fileName);
			}
		}
		else
		{
			Debug.LogWarning("Cannot delete file as it does not exist: " + photoPath);
		}
	}

	public bool HasPhotos()
	{
		if (photoFilesList.Count == 0)
		{
			return false;
		}
		return true;
	}

	public bool IsOverFileLimit()
	{
		// Strictly greater, so this becomes true only at 16 photos.
		if (photoFilesList.Count > MaxNumFiles)
		{
			return true;
		}
		return false;
	}

	private void WrapCurrentPhotoIndex()
	{
		if (currentPhotoIndex < 0)
		{
			currentPhotoIndex = photoFilesList.Count -1;
		}
		else if (currentPhotoIndex > photoFilesList.Count -1)
		{
			currentPhotoIndex = 0;
		}
	}
}

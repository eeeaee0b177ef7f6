using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Each robot is one text line of the form "name|data", and the text before the first '|' is its
/// dictionary key. New saves go to Robots.txt in the robots folder.
/// </summary>
public class RobotFileLoaderManager : MonoBehaviour {

	private const string robotFileName = "Robots";

	// Write over robot text file every time we want to save robot.txt
	// Append to robot text file when want to add new robot

	// Name of Robot, position in list
	[SerializeField] private Dictionary<string, string> savedRobotDictionary;
	[SerializeField] private string mCurrentRobotName;

	public Dictionary<string, string> SavedRobotDictionary
	{
		get{return savedRobotDictionary;}
	}
	public string CurrentRobotName
	{
		get{return mCurrentRobotName;}
		set{mCurrentRobotName = value;}
	}

	void Awake () {

		// The dictionary is created in Awake so other objects can query it from their own Start.
		savedRobotDictionary = new Dictionary<string, string>();

		string folderPath = FileIOConstants.GetRobotsFolderPath();
		if (!Directory.Exists(folderPath)) {
			Directory.CreateDirectory(folderPath);
		}

		LoadUpDictionary();
	}

	private void LoadUpDictionary()
	{
		savedRobotDictionary.Clear();
		
		DirectoryInfo dir = new DirectoryInfo(FileIOConstants.GetRobotsFolderPath());
		FileInfo[] info = dir.GetFiles("*.*");
		
		for (int i=0; i<info.Length; i++)
		{
			// Every .txt file in the folder is loaded, not just Robots.txt, and the extension
			// match is case-sensitive.
			if (info[i].Extension == ".txt")
			{
				OpenAndStoreRobotFile(FileIOConstants.GetRobotsFolderPath() + "/" + info[i].Name);
			}
		}
	}

	// Will be called when files need to be loaded up
	private bool OpenAndStoreRobotFile(string filePath)
	{
		StreamReader file = new StreamReader(filePath);
		if (file == null)
		{
			Debug.LogError("Could not find file path");
			return false;
		}

		string stringToCut;
		do {
			stringToCut = file.ReadLine();
            if (stringToCut != null) {
				// Cut off robot name - Ends at '|'
				// Send back a bool to say splitting was ok, maybe an error message
				if (stringToCut.IndexOf ('|') == -1) {
					Debug.Log ("Could not find '|' in Robot text, ending string parsing");
					file.Close();
					return false;
				}
				
				// For example, "Bob|..." is stored under the key "Bob", with the whole line, name
				// included, as its value.
				string robotName = stringToCut.Substring (0, stringToCut.IndexOf ('|'));
				SaveRobotToDictionary (robotName, stringToCut);
			}
		} while (stringToCut != null);

		file.Close();
		return true;
	}

	/// <summary>
	/// Without appendText, Robots.txt is recreated holding only this robot's line. Robots already
	/// in the dictionary stay there but are no longer in the file.
	/// </summary>
	public bool SaveRobotFile(string robotData, bool setCurrentRobot = false, bool appendText = false)
	{
		// Cut off robot name
		// Send back a bool to say splitting was ok, maybe an error message
		if (robotData.IndexOf('|') == -1)
		{
			Debug.Log ("Could not find '|' in Robot text, ending string parsing");
			return false;
		}

		string robotName = robotData.Substring(0, robotData.IndexOf('|'));

		string path =  string.Format("{0}/{1}", FileIOConstants.GetRobotsFolderPath(), robotFileName + ".txt");

		//Create directory
		DirectoryInfo dirInfo = Directory.GetParent(path);
		
		if (dirInfo == null) {
			Debug.LogError("Invalid path provided.");
			return false;
		}
		
		string directoryPath = dirInfo.FullName;
		
		if (!Directory.Exists(directoryPath)) {
			Directory.CreateDirectory(directoryPath);
		}

		if (appendText) // Only when not first time robot has been added
		{
			StreamWriter writer = File.AppendText(path);
			writer.WriteLine(robotData);
			writer.Close();
		}
		else // less memory hog, writes to file the first time
		{
			StreamWriter writer = File.CreateText(path);
			writer.WriteLine(robotData);
			writer.Close();
		}

		Managers.RobotFileLoader.SaveRobotToDictionary(robotName,robotData);
		if (setCurrentRobot)
		{
			mCurrentRobotName = robotName;
		}
		return true;
	}

	/// <summary>
	/// The first robot stored becomes the current robot when none has been chosen yet.
	/// </summary>
	private void SaveRobotToDictionary(string robotName, string robotData)
	{
		if (string.IsNullOrEmpty(mCurrentRobotName))
		{
			mCurrentRobotName = robotName;
		}
		if (savedRobotDictionary.ContainsKey(robotName))
		{
			// Duplicate names get "0" appended until they are unique, for example "Bob" to "Bob0"
			// to "Bob00". The stored line still starts with the original name.
			while (savedRobotDictionary.ContainsKey(robotName))
			{
				robotName += "0";
			}
			savedRobotDictionary.Add(robotName, robotData);
		}
		else
		{
			savedRobotDictionary.Add(robotName, robotData);
		}
	}

	public void DeleteRobot(string robotName)
	{
		string path =  FileIOConstants.GetRobotsFolderPath() + "/" + robotFileName + ".txt";
		string iconsFolderPath = FileIOConstants.GetRobotIconsFolderPath();
		string photoPath = iconsFolderPath + "/" + robotName + ".png";

		// Removes the entry, then rewrites Robots.txt from all remaining values in dictionary
		// order. Lines that were loaded from other .txt files also end up in it.
		if (savedRobotDictionary.ContainsKey(robotName))
		{
			savedRobotDictionary.Remove(robotName);

			if (File.Exists(path))
			{
				// Overwrite robot text file, as we can change the order of the data, and not have to worry about
				// Deleting information we don't want to delete
				StreamWriter writer = File.CreateText(path);
				foreach(KeyValuePair<string,string> keyValuePair in savedRobotDictionary)
				{
					writer.WriteLine(keyValuePair.Value);
				}
				writer.Close();
			}
			else
			{
				Debug.LogError("Could not find filepath to delete: " + path);
			}

			// Delete photo if it exists inside the icons folder
			if (File.Exists(photoPath) && Path.GetFullPath(photoPath).StartsWith(Path.GetFullPath(iconsFolderPath + "/"), System.StringComparison.Ordinal)) 
			{
				File.Delete(photoPath);
			}
			else
			{
				Debug.LogError("Could not find photopath to delete: " + photoPath);
			}
			Debug.Log("Succesfully deleted Robot: " + robotName);
		}
		else
		{
			Debug.Log ("Could not delete robot, as it could not be found");
		}


	}

	public void DeleteAllRobots()
	{
		// cannot modify collection whilst you're iterating over it.
		List<string> keys = new List<string> ();
		foreach (KeyValuePair<string,string> keyValuePair in savedRobotDictionary)
		{
			keys.Add(keyValuePair.Key);
		}

		// Each DeleteRobot call rewrites Robots.txt, so N robots mean N rewrites.
		foreach (string key in keys)
		{
			DeleteRobot(key);
		}
	}

	public bool CheckIfRobotExists(string robotName)
	{
		return savedRobotDictionary.ContainsKey(robotName); // May not have been set yet
	}

	public string GetRobotData(string robotName)
	{
		if (savedRobotDictionary.ContainsKey(robotName))
		{
			return savedRobotDictionary[robotName];
		}
		else
		{
			Debug.Log ("Could not find robot: " + robotName);
			return null;
		}
	}

	/// <summary>
	/// CurrentRobotName must be set, because Dictionary lookups throw on a null key.
	/// </summary>
	public string GetCurrentRobotData()
	{
		// Get data for currently selected robot
		return GetRobotData(CurrentRobotName);
	}

}

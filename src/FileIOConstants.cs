using UnityEngine;

// Folders the game keeps its files in, under the persistent data path (no trailing "/").
public static class FileIOConstants
{
	private const string RobotsFolderName = "Robots";
	private const string RobotIconsFolderName = "RobotIcons";

	public static string GetRobotsFolderPath()
	{
		return Application.persistentDataPath + "/" + RobotsFolderName;
	}

	public static string GetRobotIconsFolderPath()
	{
		return Application.persistentDataPath + "/" + RobotIconsFolderName;
	}
}

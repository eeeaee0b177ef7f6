/*
 * Builds the folder paths for saved robots and their icons under Application.persistentDataPath,
 * joined with a forward slash, as in "<persistent path>/Robots".
 */
using UnityEngine;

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

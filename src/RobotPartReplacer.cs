/*
 * Dresses a robot model from a text description. The text is split on '|': the first field must be
 * non-empty but is not read further, and each later field is a three-character part code. A code's
 * first character picks the first PalPart child whose name starts with it. Its two digits are a
 * real robot number, looked up in Managers.RobotPart's sections to find that part's prefab. The
 * prefab is instantiated at the part and handed to PalPart.ReplaceObject. For example, "Bot|A07"
 * swaps the part whose name starts with 'A' for the version from the section whose real robot
 * number is 7.
 */
using UnityEngine;
using UnityLib;

public class RobotPartReplacer : MonoBehaviour
{
    public bool IsValidTextFormat(string robotText)
    {
        if (string.IsNullOrEmpty(robotText))
        {
            return false;
        }

        string[] fields = robotText.Split('|');
        // At least two fields are needed, so "Bot" alone, or "|A07" with an empty first field, is
        // rejected.
        if (fields.Length < 2 || fields[0].Length == 0)
        {
            return false;
        }

        PalPart palPart;
        GameObject partPrefab;
        // Every code is checked before anything is replaced, so a single bad code leaves the robot
        // unchanged.
        for (int i = 1; i < fields.Length; i++)
        {
            if (!FindPart(fields[i], out palPart, out partPrefab))
            {
                return false;
            }
        }
        return true;
    }

    // switchToDefaultIfInvalid: a missing or invalid text puts the default parts on instead
    public void ReplacePartsFromText(string robotText, bool switchToDefaultIfInvalid)
    {
        if (!IsValidTextFormat(robotText))
        {
            Debugger.LogWarning("Robot text is not in a valid format: " + robotText);
            // Without the flag, an invalid text changes nothing.
            if (switchToDefaultIfInvalid)
            {
                ReplaceAllPartsWithDefault();
            }
            return;
        }

        string[] fields = robotText.Split('|');
        PalPart palPart;
        GameObject partPrefab;
        for (int i = 1; i < fields.Length; i++)
        {
            // FindPart's result is not checked again because validation has just passed.
            FindPart(fields[i], out palPart, out partPrefab);
            ReplacePart(palPart, partPrefab);
        }
    }

    public void ReplacePartsCurrentRobot(bool switchToDefaultIfInvalid)
    {
        ReplacePartsFromText(Managers.RobotFileLoader.GetCurrentRobotData(), switchToDefaultIfInvalid);
    }

    // The default robot wears the parts of the catalogue's first section
    public void ReplaceAllPartsWithDefault()
    {
        // Passing true includes inactive children.
        foreach (PalPart palPart in GetComponentsInChildren<PalPart>(true))
        {
            GameObject partPrefab = Managers.RobotPart.FindRobotPartFromSection(palPart.name, 1);
            // Parts with no prefab in section 1 are left as they are.
            if (partPrefab != null)
            {
                ReplacePart(palPart, partPrefab);
            }
        }
    }

    bool FindPart(string partCode, out PalPart palPart, out GameObject partPrefab)
    {
        palPart = null;
        partPrefab = null;

        int realPartNumber;
        // The two characters after the letter must parse as an int, so "A07" gives 7; "A7" and
        // "A007" fail on length.
        if (partCode.Length != 3 || !int.TryParse(partCode.Substring(1), out realPartNumber))
        {
            return false;
        }

        foreach (PalPart part in GetComponentsInChildren<PalPart>(true))
        {
            // Matching looks only at the first character of the name, and the first match wins.
            if (part.name.Length > 0 && part.name[0] == partCode[0])
            {
                palPart = part;
                break;
            }
        }
        if (palPart == null)
        {
            return false;
        }

        foreach (RobotPartManager.RobotSection robotSection in Managers.RobotPart.mRobotSections)
        {
            if (robotSection.realRobotNumber == realPartNumber)
            {
                // The first section with that real number is used, and its section number, not the
                // real number, selects the prefab.
                partPrefab = Managers.RobotPart.FindRobotPartFromSection(palPart.name, robotSection.robotSectionNum);
                break;
            }
        }
        return partPrefab != null;
    }

    void ReplacePart(PalPart palPart, GameObject partPrefab)
    {
        GameObject part = SceneUtil.InstantiatePrefabAtTransform(partPrefab, palPart.transform, true);
        palPart.ReplaceObject(part);
    }
}

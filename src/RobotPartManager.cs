/*
 * Loads every robot part prefab from the RobotPartPrefabs resources folder and groups them into
 * numbered sections by the number after the underscore in each part's name. Sections get
 * consecutive 1-based numbers in load order, each remembering its name number, and the lookup
 * methods translate between the two and find parts by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class RobotPartManager : MonoBehaviour {

	[System.Serializable]
	public class RobotSection
	{
		[SerializeField] public int robotSectionNum;
		[SerializeField] public int realRobotNumber;
		[SerializeField] public List<GameObject> robotParts = new List<GameObject>();
	}

	[SerializeField] private List<GameObject> mRobotParts;
	private int mNumSections;
	private bool mInitialized;

	/// <summary>
	/// Not created in Awake; it relies on the serialized list and is appended to during loading.
	/// </summary>
	public List<RobotSection> mRobotSections;

	public int NumSections
	{
		get {return mNumSections;}
	}

	void Awake()
	{
		mRobotParts = new List<GameObject>();
		LoadRobotPartsFromResources();
	}

	private void LoadRobotPartsFromResources()
	{
		// Guard so a second call cannot add duplicate parts and sections.
		if (mInitialized)
		{
			return;
		}
		mInitialized = true;

		Object[] loadedParts = Resources.LoadAll("RobotPartPrefabs", typeof(GameObject));
		for (int i = 0; i < loadedParts.Length; i++)
		{
			mRobotParts.Add((GameObject)loadedParts[i]);
		}

		// Part names end in '_' followed by the number of the section they belong to
		int previousPartNumber = 0;
		foreach (GameObject robotPart in mRobotParts)
		{
			string partName = robotPart.name;
			int separatorIndex = partName.IndexOf('_');
			// Text after the first underscore must parse as an integer; for Arm_Left_2 it is
			// Left_2 and int.Parse throws.
			string partNumberText = partName.Substring(separatorIndex + 1, partName.Length - separatorIndex - 1);
			int partNumber = int.Parse(partNumberText);

			// Only adjacent parts share a section: names Arm_1, Leg_1, Head_3 give section 1 with
			// two parts and section 2 with number 3, while a later _1 would open a new section.
			if (partNumber == previousPartNumber)
			{
				mRobotSections[mNumSections - 1].robotParts.Add(robotPart);
			}
			else
			{
				mNumSections++;
				RobotSection robotSection = new RobotSection();
				robotSection.robotSectionNum = mNumSections;
				robotSection.robotParts.Add(robotPart);
				robotSection.realRobotNumber = partNumber;
				mRobotSections.Add(robotSection);
			}
			previousPartNumber = partNumber;
		}
		Debugger.Log("Number of Sections: " + mNumSections);
	}

	public GameObject FindRobotPart(string partName)
	{
		foreach (GameObject robotPart in mRobotParts)
		{
			if (robotPart.name == partName)
			{
				return robotPart;
			}
		}
		return null;
	}

	public GameObject FindRobotPartFromSection(string partName, int sectionNum)
	{
		RobotSection foundSection = null;
		foreach (RobotSection robotSection in mRobotSections)
		{
			if (robotSection.robotSectionNum == sectionNum)
			{
				foundSection = robotSection;
				break;
			}
		}

		if (foundSection == null)
		{
			Debugger.LogWarning("Could not find robot section with this number: " + sectionNum);
			return null;
		}

		foreach (GameObject robotPart in foundSection.robotParts)
		{
			int separatorIndex = robotPart.name.IndexOf('_');
			// Compares only the text before the first underscore, so Arm matches Arm_1.
			string baseName = robotPart.name.Substring(0, separatorIndex);
			if (baseName == partName)
			{
				return robotPart;
			}
		}

		Debugger.Log("Could not find part name: " + partName + " - in section: " + sectionNum);
		return null;
	}

	public int SectionNumberToRealPartNumber(int sectionNum)
	{
		if (sectionNum > mRobotSections.Count)
		{
			Debugger.LogError("Section number is higher than robot section count");
			return -1;
		}
		// Section numbers start at 1 and match list order, so section 1 is at index 0.
		return mRobotSections[sectionNum - 1].realRobotNumber;
	}

	public int RealPartNumberToSectionNumber(int realPartNum)
	{
		foreach (RobotSection robotSection in mRobotSections)
		{
			if (robotSection.realRobotNumber == realPartNum)
			{
				return robotSection.robotSectionNum;
			}
		}
		Debugger.LogError("Could not find a matching real part number");
		return -1;
	}
}

using System.Collections.Generic;
using UnityEngine;

// Extra objects that belong to a block mesh and are shown or hidden together.
public class LinkedObjectList : MonoBehaviour
{
	[SerializeField] private List<GameObject> mObjects = new List<GameObject>();

	public void EnableObjects(bool enable)
	{
		foreach (GameObject linkedObject in mObjects)
		{
			if (linkedObject != null)
			{
				linkedObject.SetActive(enable);
			}
		}
	}
}

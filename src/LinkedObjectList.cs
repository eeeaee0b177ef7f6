/*
 * Turns a serialized list of GameObjects on or off together, skipping null entries such as
 * destroyed objects.
 */
using System.Collections.Generic;
using UnityEngine;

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

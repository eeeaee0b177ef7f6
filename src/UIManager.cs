/*
 * Exposes a serialized command UI prefab through a read-only property.
 */
using UnityEngine;

public class UIManager : MonoBehaviour {

    [SerializeField]
    GameObject mCommandUIPrefab;

    public GameObject CommandUIPrefab { get { return mCommandUIPrefab; } }
}

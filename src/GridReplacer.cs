using UnityEngine;
using UnityLib;

/// <summary>
/// Grid replacer:
/// This class switches out the environment's grid for an alternative mesh.
/// It does this based on the LevelInfo's current environment settings
/// </summary>
public class GridReplacer : MonoBehaviour
{
    [SerializeField]
    private GameObject mGridPlane;

    // Use this for initialization
    void Start()
    {

        if (mGridPlane == null)
        {
            Debug.LogError("Cannot replace grid as mGridPlane is not set");
            return;
        }

        // Read the parent before Destroy so the replacement grid goes under the same transform as
        // the old one.
        Transform gridParent = mGridPlane.transform.parent;

        Destroy(mGridPlane);

        // The grid mesh comes from the current environment settings, so each environment can
        // supply its own grid prefab.
        GameObject replacementGridPlane = Managers.LevelManager.GetCurrentEnvironmentSettings().GridPrefab;

        mGridPlane = SceneUtil.InstantiatePrefabAtTransform(replacementGridPlane, gridParent, false);

        // Set default scale and position
        mGridPlane.transform.localPosition = Vector3.zero;
        // Pin the new grid to the parent's origin with unit scale, whatever transform the prefab
        // carried.
        mGridPlane.transform.localRotation = Quaternion.identity;
        mGridPlane.transform.localScale = new Vector3(1, 1, 1);
    }

}

using UnityEngine;
using UnityLib;

/// <summary>
/// LevelBlockMesh:
/// This class is on the mesh associated with each level block
/// It also provides visual effects dictated by it's signals
/// </summary>
public class LevelBlockMesh : MonoBehaviour
{
    [SerializeField]
    private GameObject mMeshObject;

    [SerializeField]
    private GameObject mGlowObject;

    protected virtual void Awake()
    {
        if (mMeshObject == null)
        {
            Debug.LogError("Mesh Object is not set");
        }

        if (mGlowObject == null)
        {
            Debug.LogError("Glow Object is not set");
        }
    }

    // Use this for initialization
    protected virtual void Start()
    {

    }

    /// <summary>
    /// Mesh and glow are mutually exclusive. Awake only logs missing objects, so these calls throw
    /// if either is unset.
    /// </summary>
    public virtual void ActivateMeshObject()
    {
        mMeshObject.gameObject.SetActive(true);
        mGlowObject.gameObject.SetActive(false);
    }

    public virtual void ActivateGlowObject()
    {
        mMeshObject.gameObject.SetActive(false);
        mGlowObject.gameObject.SetActive(true);
    }


    // Do any animations etc that need to be done when it is ACTIVATED
    public virtual void Activate()
    {

    }

    /// <summary>
    /// A reset always returns the block to its plain mesh with the glow hidden.
    /// </summary>
    public virtual void Reset()
    {
        ActivateMeshObject();
    }

}

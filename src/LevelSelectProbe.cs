/*
 * A selectable level marker on the level-select map, shown with either a locked or an unlocked
 * model. Awake records the unlocked model's emission color, so HighlightProbe can swap in the
 * highlight color and ReturnProbeToNormalColor can put the recorded one back. ClickLevel passes
 * this probe to registered listeners, and LoadLevel runs the load-level action one second later.
 */
using UnityEngine;
using System.Collections;
using System;

public class LevelSelectProbe : MonoBehaviour 
{
    [SerializeField]
    private LoadLevelAction mLoadLevelAction;
    [SerializeField]
    private GameObject mModelUnlocked;
    /// <summary>
    /// Filled in Awake. It stays at the default color when the material has no _EmissionColor
    /// property.
    /// </summary>
    private Color mModelOriginalEmissionColor;
    [SerializeField]
    private GameObject mModelLocked;

    [SerializeField]
    private Color mHighlightEmissionColor = Color.white;

    [SerializeField]
    private iTweenPath mITweenPathUp;
    [SerializeField]
    private iTweenPath mITweenPathDown;

    protected event Action<LevelSelectProbe> levelProbeClicked;

    public GameObject ModelUnlocked
    {
        get
        {
            return mModelUnlocked;
        }
    }

    public GameObject ModelLocked
    {
        get
        {
            return mModelLocked;
        }
    }

    public string ITweenPathNameUp
    {
        get
        {
            return mITweenPathUp.pathName;
        }
    }

    public string ITweenPathNameDown
    {
        get
        {
            return mITweenPathDown.pathName;
        }
    }

    void Awake()
    {
        if (mModelUnlocked != null)
        {
            // Renderer.material gives this renderer its own material instance, so color changes
            // affect only this probe.
            Renderer rend = mModelUnlocked.GetComponent<Renderer>();
            Material mat = rend.material;
            if (mat.HasProperty("_EmissionColor"))
            {
                mModelOriginalEmissionColor = mat.GetColor("_EmissionColor");
            }
            else
            {
                Debug.LogWarning("Level Probe Model: " + mModelUnlocked.name + " - does not have the property _Emission");
            }
        }
    }

    public void ClickLevel()
    {
        DispatchLevelProbeClicked(this);
    }

    public void LoadLevel()
    {
        StartCoroutine(LoadLevelCoroutine());
    }

    /// <summary>
    /// The fixed one-second wait comes on top of any delay the caller has already spent, such as a
    /// teleport effect.
    /// </summary>
    IEnumerator LoadLevelCoroutine()
    {
        yield return new WaitForSeconds(1f);

        mLoadLevelAction.ExecuteAction();
    }

    public void HighlightProbe()
    {
        // Locked probes show no unlocked model, so they are never highlighted or restored.
        if (!mModelUnlocked.gameObject.activeInHierarchy)
        {
            return;
        }

        Renderer rend = mModelUnlocked.GetComponent<Renderer>();
        Material mat = rend.material;
        if (mat.HasProperty("_EmissionColor"))
        {
            mat.SetColor("_EmissionColor", mHighlightEmissionColor);
        }
        else
        {
            Debug.LogWarning("Level Probe Model: " + mModelUnlocked.name + " - does not have the property _Emission");
        }
    }

    public void ReturnProbeToNormalColor()
    {
        if (!mModelUnlocked.gameObject.activeInHierarchy)
        {
            return;
        }

        Renderer rend = mModelUnlocked.GetComponent<Renderer>();
        Material mat = rend.material;
        if (mat.HasProperty("_EmissionColor"))
        {
            mat.SetColor("_EmissionColor", mModelOriginalEmissionColor);
        }
        else
        {
            Debug.LogWarning("Level Probe Model: " + mModelUnlocked.name + " - does not have the property _Emission");
        }
    }

    public void RegisterLevelProbeClickedListener(Action<LevelSelectProbe> listener)
    {
        levelProbeClicked += listener;
    }

    public void UnregisterLevelProbeClickedListener(Action<LevelSelectProbe> listener)
    {
        levelProbeClicked -= listener;
    }

    /// <summary>
    /// Shared raise step for the click event; nothing happens when no listener is registered.
    /// </summary>
    protected void DispatchLevelProbeClicked(LevelSelectProbe probe)
    {
        if (levelProbeClicked == null)
        {
            return;
        }

        levelProbeClicked(probe);
    }
}

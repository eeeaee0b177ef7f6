/*
 * Shows a battery on the block mesh that is hidden when the block is activated, with an optional
 * particle burst, and shown again on reset.
 */
using UnityEngine;
using UnityLib;

public class LevelBlockMeshBattery : LevelBlockMesh
{
    [SerializeField]
    private GameObject mBatteryObject;

    [SerializeField]
    private ParticleSystem mActivateParticleEffect;

    protected override void Awake()
    {
        if (mBatteryObject == null)
        {
            Debug.LogError("Battery Object is not set");
        }

        if (mActivateParticleEffect == null)
        {
            Debug.LogError("Activate Particle effect is not set");
        }
    }

    public override void Reset()
    {
        // The base reset shows the plain mesh and hides the glow before the battery is restored.
        base.Reset();

        mBatteryObject.gameObject.SetActive(true);
    }

    public override void Activate()
    {
        base.Activate();

        mBatteryObject.gameObject.SetActive(false);

        if (mActivateParticleEffect != null)
        {
            mActivateParticleEffect.Play();
        }
    }

}

/*
 * Drives a fill shader on a SpriteRenderer. Value is clamped to 0..MaxValue, and every change to
 * either property pushes Value/MaxValue into the shader's cutoff float through a material property
 * block.
 */
using UnityEngine;

public class ProgressBarRendererController : MonoBehaviour
{
    [SerializeField] SpriteRenderer progressBarFill;
    [SerializeField] string shaderCutoffProperty = "_Cutoff";

    int maxValue = 0;
    float fillValue = 0;

    public int MaxValue
    {
        get { return maxValue; }
        set
        {
            maxValue = value;
            UpdateFill();
        }
    }

    public float Value
    {
        get { return fillValue; }
        set
        {
            if( value > MaxValue ) {
                value = MaxValue;
            }
            if( value < 0 ) {
                value = 0;
            }

            fillValue = value;
            UpdateFill();
        }
    }

    public float FillRatio
    {
        // Example: a Value of 3 with a MaxValue of 4 gives 0.75. A MaxValue of 0 or less gives 0.
        get { return MaxValue > 0 ? Value / MaxValue : 0f; }
    }

    void Awake()
    {
        // Reassigning runs the setter, so the shader receives its first cutoff on load.
        Value = fillValue;
    }

    void UpdateFill()
    {
        var propertyBlock = new MaterialPropertyBlock();
        propertyBlock.AddFloat( shaderCutoffProperty, FillRatio );
        progressBarFill.SetPropertyBlock( propertyBlock );
    }

}

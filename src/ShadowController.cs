/*
 * Fades a shadow sprite in and out by interpolating its color over mShadowTransitionTime of scaled
 * game time. Awake records the sprite's color, so showing returns to it, while hiding keeps the
 * current color and takes alpha to zero.
 */
using UnityEngine;
using System.Collections;

public class ShadowController : MonoBehaviour
{
    [SerializeField]
    private float mShadowTransitionTime = 0.1f;

    [SerializeField]
    private SpriteRenderer mShadowSpriteRenderer;

    private Color mOriginalColor;
    private Vector3 mOriginalScale;


    private void Awake()
    {
        mOriginalScale = mShadowSpriteRenderer.gameObject.transform.localScale;
        mOriginalColor = mShadowSpriteRenderer.color;
    }

    public void ShowShadow()
    {
        // Stopping the running fade first keeps show and hide from fighting; because each fade
        // starts from the current color, reversing midway continues smoothly.
        StopAllCoroutines();
        StartCoroutine(ShowShadowCoroutine());
    }

    public void HideShadow()
    {
        StopAllCoroutines();
        StartCoroutine(HideShadowCoroutine());
    }

    private IEnumerator ShowShadowCoroutine()
    {
        float timer = 0f;
        Color currentColor = mShadowSpriteRenderer.color;

        while (timer < mShadowTransitionTime)
        {
            // Time runs at the time manager's ratio: with the default 0.1 seconds and a ratio of
            // 2, a fade completes in about 0.05 real seconds.
            timer += Managers.TimeManager.GetTimeRatio() * Time.deltaTime;
            Color lerpColor = Color.Lerp(currentColor, mOriginalColor, timer / mShadowTransitionTime);
            mShadowSpriteRenderer.color = lerpColor;

            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator HideShadowCoroutine()
    {
        float timer = 0f;
        Color currentColor = mShadowSpriteRenderer.color;

        Color targetColor = mShadowSpriteRenderer.color;
        targetColor.a = 0f;

        while (timer < mShadowTransitionTime)
        {
            timer += Managers.TimeManager.GetTimeRatio() * Time.deltaTime;
            Color lerpColor = Color.Lerp(currentColor, targetColor, timer / mShadowTransitionTime);
            mShadowSpriteRenderer.color = lerpColor;

            yield return new WaitForEndOfFrame();
        }
    }
}

/*
 * Shows timed text messages on a level's HUD. ShowGenericMessage starts a coroutine that displays
 * the text at full opacity for the given duration, fades it out over one second and then hides it.
 * Two flags shared between runs let a newer message stop an older one. The generic and level text
 * fields are also exposed to other scripts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

//Manages the Heads Up Display that the player will see while in a level.
public class HUDManager : MonoBehaviour
{
    #region Serialized Fields

    [SerializeField]
    private Text genericText;

    [SerializeField]
    private Text mLevelDisplayText;

    #endregion

    private bool displayingMessage;

    private bool interruptMessage;

    public Text GenericText
    {
        get
        {
            return genericText;
        }
    }

    public Text LevelDisplayText
    {
        get
        {
            return mLevelDisplayText;
        }
    }

    #region MonoBehavior

    void VerifySerialization()
    {
        if(genericText == null) {
            Debug.LogError("Generic Text is not initalized");
        }
    }

    void Awake()
    {
        VerifySerialization();
    }

    void Start()
    {
        // The generic text stays hidden until a message is shown.
        genericText.gameObject.SetActive(false);
    }

    #endregion

    #region Public Methods

    public void ShowGenericMessage(string text, float duration)
    {
        StartCoroutine(ShowGenericMessageCoroutine(text, duration));
    }
    #endregion

    #region Coroutines

    private IEnumerator ShowGenericMessageCoroutine(string text, float duration)
    {
        // A message is already running, so this sets the flag its loops check; whichever loop sees
        // the flag set clears it and stops its coroutine.
        if (displayingMessage)
        {
            interruptMessage = true;
        }

        yield return new WaitForEndOfFrame();

        interruptMessage = false;
        displayingMessage = true;
        genericText.gameObject.SetActive(true);

        // Alpha is forced back to 1 because an interrupted fade can leave the color partly
        // transparent.
        Color textColorOriginal = genericText.color;
        textColorOriginal.a = 1f;
        genericText.color = textColorOriginal;

        genericText.text = text;

        float waitTimer = 0f;
        // Adds up real frame time; a duration of zero or less goes straight to the fade.
        while(waitTimer < duration)
        {
            waitTimer += Time.deltaTime;

            if (interruptMessage)
            {
                interruptMessage = false;
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }

        Color textColorTarget = genericText.color;

        textColorTarget.a = 0f;
        float timer = 0f;
        float fadeDuration = 1f;

        while(timer < fadeDuration)
        {
            timer += Time.deltaTime;

            if (interruptMessage)
            {
                interruptMessage = false;
                yield break;
            }

            // Alpha falls linearly with the one-second fade; for example, at timer 0.25 the alpha
            // is 0.75.
            Color textColor = Color.Lerp(textColorOriginal, textColorTarget, timer / fadeDuration);
            genericText.color = textColor;
            yield return new WaitForEndOfFrame();
        }

        genericText.gameObject.SetActive(false);
        displayingMessage = false;
    }
    #endregion
}

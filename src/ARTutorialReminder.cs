/*
 * Repeats a tutorial hint while AR mode is on. AR enable starts a 12-second timer in Update, and
 * each time it expires the MenuTutorial restarts and the timer resets. AR disable, or the level
 * grid becoming enabled, stops the hint. Listeners added in Start are removed in OnDestroy, so
 * mLevelGrid must still exist then.
 */
using UnityEngine;

public class ARTutorialReminder : MonoBehaviour
{
    private const float mReminderTime = 12f;

    [SerializeField]
    private LevelGrid mLevelGrid;
    [SerializeField]
    private MenuTutorial mTutorial;

    private float timer;
    private bool reminderOn;

    void Start()
    {
        if (mLevelGrid == null)
        {
            mLevelGrid = FindObjectOfType<LevelGrid>();
        }

        Managers.ARManager.RegisterAREnableListener(ActivateReminder);
        Managers.ARManager.RegisterARDisableListener(DisableReminder);
        mLevelGrid.RegisterOnEnableListener(DisableReminder);
    }

    void OnDestroy()
    {
        Managers.ARManager.UnregisterAREnableListener(ActivateReminder);
        Managers.ARManager.UnregisterARDisableListener(DisableReminder);
        mLevelGrid.UnregisterOnEnableListener(DisableReminder);
    }

    void Update()
    {
        if (reminderOn)
        {
            timer += Time.deltaTime;
            if (timer >= mReminderTime)
            {
                timer = 0f;
                mTutorial.StartTutorial(null);
            }
        }
    }

    private void ActivateReminder()
    {
        reminderOn = true;
        timer = 0f;
    }

    private void DisableReminder()
    {
        mTutorial.StopTutorial();
        reminderOn = false;

        // Returning here when AR is already off means the scene's TutorialManager is paused only
        // when the grid was enabled while AR was still active.
        if (!Managers.ARManager.ARActivated)
        {
            return;
        }

        var tutorialManager = FindObjectOfType<TutorialManager>();
        
        if (tutorialManager != null)
        {
            tutorialManager.PauseTutorial();
        }
    }
}

using UnityEngine;

// This class prevents mobile devices from falling asleep while a Trigger Action is active.

public class KeepScreenAwakeAction : BaseActionHolder
{
    public override void ExecuteAction()
    {
        // #include perform an action block at the start of every action holder
        base.ExecuteAction();

        // Sets the device to stay awake indefinitely (overriding its energy saving settings)
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
}

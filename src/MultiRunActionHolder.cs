using UnityEngine;

// This class contains a set of actions that can be executed sequentially (ala playing back audio files, running animations, etc).
// There's also an option to play them back in a loop, or to stop on the last action.

public class MultiRunActionHolder : BaseActionHolder
{
    public BaseActionHolder[] actionsToRun;
    public bool loop;

	private int currentIndex = 0;
    
	/// <summary>
	/// Each call runs one action, then advances. With three actions and no loop, calls run
	/// 0,1,2,2,2; with loop, 0,1,2,0,1. An empty array throws on the index.
	/// </summary>
	public override void ExecuteAction()
    {
        // #include perform an action block at the start of every action holder
        base.ExecuteAction();

        // Execute the action at the currentIndex
        actionsToRun[currentIndex].ExecuteAction();
        // Increase our ActionIndex.
        currentIndex++;
        
        // Check to see if we've gone above our action array size
        if(currentIndex >= actionsToRun.Length)
        {
            if(loop)
            {
                // wrap around to the first index if we should loop
                currentIndex = 0;
            }
            else
            {
                // Otherwise hold on the last index forever and just play that action.
                currentIndex = actionsToRun.Length - 1;
            }
        }
    }
}

/*
 * A level block that, when activated, fires its trigger actions and plays its mesh animation,
 * audio and particles, at most once per round. A full level reset reverses those triggers and runs
 * its reset actions.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateBlock : LevelBlock
{
    [SerializeField]
    bool mIsActivated = false;

    [SerializeField]
    private List<BaseActionHolder> triggerLevelActionList;

    [SerializeField]
    private List<BaseActionHolder> resetActionList;

	[SerializeField] private PlayAudioClipActionHolder mAudioAction;

	[SerializeField] private ParticleSystem mActivateParticleSystem;

	/// <summary>
	/// Guards Activate so that repeated calls within one round do nothing. Only CompleteLevelReset
	/// clears it.
	/// </summary>
	private bool mWasActivatedThisRound = false;

	public bool IsActivated
	{
		get
		{
			return mIsActivated;
		}
	}

    public override void CompleteLevelReset()
    {
        base.CompleteLevelReset();
        mIsActivated = false;
		mWasActivatedThisRound = false;

        // Only trigger actions that also carry a ReversableAction component are undone; the others
        // keep their effect.
        foreach (BaseActionHolder actionHolder in triggerLevelActionList)
        {
            ReversableAction reversable = actionHolder.GetComponent<ReversableAction>();
            if (reversable != null)
            {
                reversable.ReverseAction();
            }
        }

        foreach (BaseActionHolder resetAction in resetActionList)
        {
            // Null entries in the reset list are skipped.
            if(resetAction != null)
            {
                resetAction.ExecuteAction();
            }
        }
    }

	public void Activate()
	{
        if(mWasActivatedThisRound)
        {//only activate once per round
            return;
        }
		mIsActivated = true;
		mWasActivatedThisRound = true;
		foreach (BaseActionHolder actionHolder in triggerLevelActionList)
		{
			actionHolder.ExecuteAction ();
        }
        // The mesh, audio and particles are optional, and each is used only when set.
        if (LevelBlockMesh != null)
        {
            LevelBlockMesh.Activate();
        }
        if (mAudioAction != null)
        {
            mAudioAction.ExecuteAction();
        }
        if(mActivateParticleSystem != null)
        {
            mActivateParticleSystem.Play();
        }
    }

    public override GameObject ReplaceBlockMesh(GameObject meshPrefab)
	{
		GameObject newMeshObject = base.ReplaceBlockMesh (meshPrefab);
		return newMeshObject;
	}
}

/*
 * Registers this enemy's command queue with the scene's game master and loads its pre-added
 * commands, then after a one-second wait adds the robot as a player at its saved positions with
 * this object's rotation.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// With this attribute, Start and the delayed registration also run in the editor, not just in play
/// mode.
/// </summary>
[ExecuteInEditMode]
public class EnemyRobot : MonoBehaviour {

	[SerializeField]
	private CompubotPlayer mRobot;

    [SerializeField]
    private CommandQueue mCommandQueue;

	private CompubotGameMaster mGameMaster;
					      
	public CommandQueue CommandQueue {
		get {
			return mCommandQueue;
		}
	}

	void Start() {
		StartCoroutine(DelayedStart());
	}
		
	IEnumerator DelayedStart() {
		if (mGameMaster == null) {
			mGameMaster = FindObjectOfType<CompubotGameMaster>();
		}

		mGameMaster.CommandQueueList.Add(mCommandQueue);

		mCommandQueue.RegisterPreAddedCommands();

		// The player is added only after this one-second delay, so the queue is registered a
		// second before the robot joins.
		yield return new WaitForSeconds(1f);

		mGameMaster.AddPlayer(mRobot, mRobot.mSavedPosition, mRobot.mSavedRealWorldPosition, transform.eulerAngles);

		yield break;
	}
}

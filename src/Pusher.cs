/*
 * Runs a grid obstacle that steps through a three-turn cycle each time commands run: fire,
 * retract, then an idle turn. Firing slides the launched object from its retracted offset to its
 * rest pose while it grows in, and shoves a robot found on the pusher's line onto the pusher's
 * cell. It then carries the robot further along the facing and destroys it when the game master
 * reports the new position as not valid. The coroutines share mPerformingAction, which blocks a
 * new turn until the running one clears it, and mInterrupted, a one-shot stop request consumed
 * through InterruptPusher.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Pusher : Obstacle {

	[SerializeField]
	private int mImpactDistance = 2;

	[SerializeField]
	private int mPusherMoveDistance = 2;

	[SerializeField]
	private GameObject mPusherOn;

	[SerializeField]
	private GameObject mPusherOff;
	/// <summary>
	/// Set by EnablePusherVisuals to whichever of the on or off models is shown.
	/// </summary>
	private GameObject mCurrentPusherObject;

	[SerializeField]
	private GameObject mObjectToLaunch;
	/// <summary>
	/// Captured in Start before the object is hidden; each firing grows the object from zero back
	/// up to this scale.
	/// </summary>
	private Vector3 mObjectToLaunchOriginalScale;

	[SerializeField]
	private ParticleSystem mFireParticle;

	[SerializeField]
	private ParticleSystem mChargeParticle;

	[SerializeField]
	private ParticleSystem mSteamParticle;

	[SerializeField]
	private ParticleSystem mBurstParticle;

	/*Actions sound and visual*/
    [SerializeField]
    private BaseActionHolder mWaitAction;
    [SerializeField]
    private PlayAudioClipActionHolder mFireAudioAction;
    [SerializeField]
    private PlayAudioClipActionHolder mChargeAudioAction;
    [SerializeField]
    private PlayAudioClipActionHolder mImpactAudioAction;
    /*End of audio*/

	private int mCurrentState;
	private float mDelayTime;

	/// <summary>
	/// Local offset of the retracted pose: mPusherMoveDistance units back along z, e.g. (0, 0, -2)
	/// with the default distance.
	/// </summary>
	Vector3 startPosition;
	/// <summary>
	/// Rest pose of the launched object as placed in the scene, which is the fully extended pose;
	/// the retracted pose is this plus startPosition.
	/// </summary>
	private Vector3 mObjectToLaunchRealWorldPosition;
	/// <summary>
	/// Stop request set by CompleteLevelReset and cleared by the coroutine that sees it (via
	/// InterruptPusher), or by RunGame and ResetPosition.
	/// </summary>
	private bool mInterrupted;

	private bool mIsPaused;

	/// <summary>
	/// Filled by DelayedStart and empty until then, so FindPlayersInRange finds nobody during the
	/// first two seconds.
	/// </summary>
	private List<CompubotPlayer> mRobotList = new List<CompubotPlayer>();
	private CompubotPlayer mFoundPlayer;

	/// <summary>
	/// True while a fire, retract or idle turn is in progress; every exit path of those coroutines
	/// clears it.
	/// </summary>
	private bool mPerformingAction;

	protected override void Start() {
		base.Start ();

		startPosition = new Vector3(0f, 0f, 1f) * -mPusherMoveDistance;
		// Read before the move below, so it holds the rest pose rather than the retracted one.
		mObjectToLaunchRealWorldPosition = mObjectToLaunch.transform.localPosition;
		mObjectToLaunch.transform.localPosition = mObjectToLaunchRealWorldPosition + startPosition;

		gameMaster.RegisterCommandsRunListener (RunPusher);
		gameMaster.RegisterRunGameListener (RunGame);

		StartCoroutine(DelayedStart());

		mPusherOff.SetActive(false);
		mPusherOn.SetActive (false);
		EnablePusherVisuals(mIsActivated);

		mObjectToLaunchOriginalScale = mObjectToLaunch.transform.localScale;
		mObjectToLaunch.SetActive(false);
	}

	IEnumerator DelayedStart() {
		yield return new WaitForSeconds(2f);

		mRobotList = new List<CompubotPlayer>();

		// Every CompubotPlayer active in the scene at that moment becomes a push candidate.
		CompubotPlayer[] robots = FindObjectsOfType<CompubotPlayer> ();

		foreach (CompubotPlayer robot in robots) {
			mRobotList.Add(robot);
		}
	}

	void OnDestroy() {
		gameMaster.UnregisterCommandsRunListener (RunPusher);
		gameMaster.UnregisterRunGameListener (RunGame);
	}

	public override void CompleteLevelReset() {
		base.CompleteLevelReset ();

		mObjectToLaunch.transform.localPosition = mObjectToLaunchRealWorldPosition + (startPosition);

		// A running coroutine sees this on its next frame and stops through InterruptPusher; if
		// none is running, the flag stays set until RunGame or ResetPosition clears it.
		mInterrupted = true;
		mDelayTime = 0f;

		mSteamParticle.Stop();

		EnablePusherVisuals (mIsActivated);

		mObjectToLaunch.SetActive(false);
	}

	public override void DelayObstacle(float delayTime) {
		base.DelayObstacle (delayTime);

		mDelayTime = delayTime;
	}

	public override void ToggleObstacle() {
		base.ToggleObstacle ();

		// Returns the launched object to the retracted pose and clears the stop request; with the
		// counter at 0, the next turn after a toggle is a fire turn.
		ResetPosition();
		mCurrentState = 0;

		mSteamParticle.Stop();

		mObjectToLaunch.SetActive(false);

		EnablePusherVisuals (mIsActivated);
	}

	IEnumerator FirePusherCoroutine() {

		if (mFireAudioAction != null)
        {
            mFireAudioAction.ExecuteAction();
        }

		Debugger.Log ("PUSH IT");
		mObjectToLaunch.gameObject.SetActive (true);
		mObjectToLaunch.transform.localScale = new Vector3(0f, 0f, 0f);

		mSteamParticle.Stop ();
		mChargeParticle.Stop ();
		mFireParticle.Play();

		float time = 0f;
		float pushLength = 0.4f;

		bool continueCoroutine = true;

		// FindPlayersInRange only writes mFoundPlayer on a match, so the result from an earlier
		// turn is cleared first.
		mFoundPlayer = null;
		FindPlayersInRange ();

		if (mFoundPlayer != null) {
			gameMaster.DelayGame (1f);
		}

		CompubotPlayer currentPlayer = mFoundPlayer;
		Vector3 originalPosition = Vector3.zero;
		Vector3 targetPosition = Vector3.zero;

		if (currentPlayer != null) {
			originalPosition = currentPlayer.transform.localPosition;
            
			// Gap in grid units between robot and pusher. Adding it along the facing lands a robot
			// found by FindPlayersInRange on the pusher's own cell. Example: pusher at (2,0,3)
			// facing +z, robot at (2,0,2): the gap is 1 and the robot becomes (2,0,3).
			float distBetween = (mFoundPlayer.mCurrentPosition - mCurrentPosition).magnitude;

			targetPosition = originalPosition + (distBetween) * transform.forward;
			currentPlayer.mCurrentPosition += (distBetween) * transform.forward;
		}

		float duration = 0.5f;
		float timer = 0f;


		// Time advances by frame time scaled by the TimeManager ratio, so the 0.4 s push follows
		// game speed.
		while (time < pushLength) {
			time += Time.deltaTime * Managers.TimeManager.GetTimeRatio();

			// Grow-in covers the first half of the push. For example, at time 0.1 the scale is
			// 0.1*2/0.4 = 50% of the original.
			if (time < pushLength/2) {
				Vector3 lerpScale = Vector3.Lerp(Vector3.zero, mObjectToLaunchOriginalScale, (time * 2)/pushLength);
				mObjectToLaunch.transform.localScale = lerpScale;
			}

			if (mInterrupted) {
				InterruptPusher();
				yield break;
			}

			if (!continueCoroutine) {
				mPerformingAction = false;
				yield break;
			}

			// The object and the robot use the same time / pushLength fraction, so they arrive
			// together.
			Vector3 lerpVector = Vector3.Lerp(mObjectToLaunchRealWorldPosition + startPosition, mObjectToLaunchRealWorldPosition, time / pushLength);
			mObjectToLaunch.transform.localPosition = lerpVector;

			if (currentPlayer != null) {
				Vector3 lerpVectorPlayer = Vector3.Lerp(originalPosition, targetPosition, time / pushLength);
				currentPlayer.transform.localPosition = lerpVectorPlayer;
			}

			yield return new WaitForEndOfFrame();
		}

		mBurstParticle.Play();

		if (mImpactAudioAction != null)
        {
            mImpactAudioAction.ExecuteAction();
        }

		mObjectToLaunch.transform.localPosition = mObjectToLaunchRealWorldPosition;
		mObjectToLaunch.gameObject.SetActive (false);

		if (currentPlayer != null) {
			currentPlayer.transform.localPosition = targetPosition;
		}

		if (mFoundPlayer != null) {

			CompubotPlayer currentPlayerAfter = mFoundPlayer;
			// Recomputed after the first move. The robot now sits on the pusher's cell, so this is
			// 0 and the robot is carried exactly mImpactDistance further. Continuing the example
			// with the default 2, grid position (2,0,3) becomes (2,0,5) before the slide starts.
			float distanceBetween = (mFoundPlayer.mCurrentPosition - mCurrentPosition).magnitude;
			mFoundPlayer.mCurrentPosition += transform.forward * (mImpactDistance + distanceBetween);
			Vector3 originalPositionAfter = currentPlayer.transform.localPosition;

			Vector3 targetPositionAfter = currentPlayer.transform.localPosition + transform.forward * (mImpactDistance + distanceBetween);

			float durationAfter = 0.5f;
			float timerAfter = 0f;

			float extraWaitTimeAfter = 0.5f;

			// The carry takes duration, 0.5 s of scaled time, with the same per-frame interrupt
			// check as the push.
			while (timerAfter < duration) {
				timerAfter += Time.deltaTime * Managers.TimeManager.GetTimeRatio();

				if (mInterrupted) {
					InterruptPusher();
					yield break;
				}

				if (!continueCoroutine) {
					mPerformingAction = false;
					yield break;
				}
                    
				Vector3 lerpVectorAfter = Vector3.Lerp(originalPositionAfter, targetPositionAfter, timerAfter / duration);
				currentPlayer.transform.localPosition = lerpVectorAfter;

				yield return new WaitForEndOfFrame();
			}
			// Checked against the robot's updated grid position; a robot that is not on a valid
			// position is destroyed with no delay, and the snap below still runs.
			if (!gameMaster.IsCharacterOnValidPosition(currentPlayer)) {
				currentPlayer.DestroyPlayer(0f);
			}

			currentPlayer.transform.localPosition = targetPositionAfter;
			mDelayTime = 0f;


			// Highlights the column under the robot's final grid position.
			CompubotGameMaster.instance.LevelGrid.HighlightLevelBlocksInColumn (mFoundPlayer.mCurrentPosition);
		}

		mPerformingAction = false;
		mSteamParticle.Play();
	}

	/// <summary>
	/// Retract turn: plays the charge effects and slides the launched object from its rest pose
	/// back to the retracted offset over 0.25 s of scaled time, then snaps it exactly there.
	/// </summary>
	IEnumerator ResetPusherCoroutine() {
		mChargeParticle.Play ();

		if (mChargeAudioAction != null)
        {
            mChargeAudioAction.ExecuteAction();
        }

		float time = 0f;
		float riseLength = 0.25f;

		bool continueLoop = true;

		while (time < riseLength) {
			// The stop request is checked before time advances, so an interrupt takes effect
			// without moving the object another step.
			if (mInterrupted) {
				continueLoop = false;
				InterruptPusher();
				yield break;
			}

			time += Time.deltaTime * Managers.TimeManager.GetTimeRatio();
			Vector3 lerpVector = Vector3.Lerp(mObjectToLaunchRealWorldPosition, mObjectToLaunchRealWorldPosition + startPosition, time / riseLength);
			mObjectToLaunch.transform.localPosition = lerpVector;

			yield return new WaitForEndOfFrame();
		}

		mObjectToLaunch.transform.localPosition = mObjectToLaunchRealWorldPosition + startPosition;

		mPerformingAction = false;
		mSteamParticle.Stop();
	}

	//Wait action
	IEnumerator WaitActionCoroutine() {
		float timer = 0f;

		// Idle turn: it only frees the pusher, so the third turn of each cycle does nothing.
		mPerformingAction = false;

		yield break;
	}

	/// <summary>
	/// Start of a run: clears the cycle counter and both flags, so the first turn fires even if a
	/// reset left mInterrupted set.
	/// </summary>
	void RunGame() {
		mCurrentState = 0;
		mInterrupted = false;
		mPerformingAction = false;
		RunPusher ();
	}

	/// <summary>
	/// Called on each commands-run event. An inactive pusher does nothing, and a call while a turn
	/// is still running is dropped without advancing the counter. Otherwise state 0 fires, 1
	/// retracts and 2 idles; the counter then increments, and a value of 3 wraps to 0 on the next
	/// call.
	/// </summary>
	void RunPusher() {
		if (!mIsActivated) {
			return;
		}

		if (mPerformingAction) {
			Debugger.Log ("Already running a pushing action");
			return;
		}
			
		mPerformingAction = true;

		Debugger.Log("Pusher State: " + mCurrentState);

		if (mCurrentState > 2) {
			mCurrentState = 0;
		}

		if (mCurrentState == 0) {
			StartCoroutine(FirePusherCoroutine());
		} else if (mCurrentState == 1) {
			StartCoroutine(ResetPusherCoroutine());
		} else {
			StartCoroutine(WaitActionCoroutine());
		}

		mCurrentState++;
	}



	/// <summary>
	/// Looks for a robot on the pusher's line within reach. For a facing along one axis, such as
	/// (0,0,1), vectorToUse is 0 on that axis and 1 on the others, so realMyPos and realPlayerPos
	/// keep only the cross-axis coordinates, and those must match exactly. forwardVectorSign is
	/// then +1 or -1, and dotting the along-axis vectors with Vector3.one reads the single
	/// coordinate on the facing axis.
	/// </summary>
	bool FindPlayersInRange() {
		Vector3 forwardVector = transform.forward;
		float forwardVectorSign = 0f;
		forwardVectorSign += forwardVector.x;
		forwardVectorSign += forwardVector.y;
		forwardVectorSign += forwardVector.z;

		Vector3 myPos = mCurrentPosition;
		Vector3 vectorToUse = transform.forward;
		vectorToUse = new Vector3 (1f - Mathf.Abs(vectorToUse.x), 1f - Mathf.Abs(vectorToUse.y), 1f - Mathf.Abs(vectorToUse.z));

		Debugger.Log ("VariablesToCheckVector: " + vectorToUse);

		Vector3 realMyPos = new Vector3 (myPos.x * vectorToUse.x, myPos.y * vectorToUse.y, myPos.z * vectorToUse.z);
		Vector3 myPosAlongForward = new Vector3 (myPos.x * Mathf.Abs(transform.forward.x), myPos.y * Mathf.Abs(transform.forward.y), myPos.z * Mathf.Abs(transform.forward.z));

		foreach (CompubotPlayer player in mRobotList) {
			Vector3 playerPos = player.mCurrentPosition;
			Vector3 realPlayerPos = new Vector3 (playerPos.x * vectorToUse.x, playerPos.y * vectorToUse.y, playerPos.z * vectorToUse.z);
			Vector3 playerPosAlongForward = new Vector3 (playerPos.x * Mathf.Abs(transform.forward.x), playerPos.y * Mathf.Abs(transform.forward.y), playerPos.z * Mathf.Abs(transform.forward.z));

			bool hasFoundPlayer = false;

			Debugger.Log ("DISTANCE: " + (player.mCurrentPosition - mCurrentPosition));

			// Example facing +z at z=3 with the default distance 2: robots at z=3 or z=2 match
			// (gap 0 or 1), while z=1 (gap 2 is not below 2) and z=4 do not. When the facing is
			// negative, the test flips to robots at or above the pusher's coordinate.
			if (realPlayerPos == realMyPos) {
				if (forwardVectorSign > 0) {
					if (Vector3.Dot(myPosAlongForward, Vector3.one) >= Vector3.Dot(playerPosAlongForward, Vector3.one) && Vector3.Dot(myPosAlongForward, Vector3.one) - Vector3.Dot(playerPosAlongForward, Vector3.one) < mPusherMoveDistance) {
						hasFoundPlayer = true;
						mFoundPlayer = player;
					}
				} else {
					if (Vector3.Dot(myPosAlongForward, Vector3.one) <= Vector3.Dot(playerPosAlongForward, Vector3.one) && Vector3.Dot(playerPosAlongForward, Vector3.one) - Vector3.Dot(myPosAlongForward, Vector3.one) < mPusherMoveDistance) {
						hasFoundPlayer = true;
						mFoundPlayer = player;
					}
				}
			}
            
			// Returns at the first match in list order, leaving that robot in mFoundPlayer.
			if (hasFoundPlayer) {
				return true;
			}
		}

		return false;
	}

	void ResetPosition() {
		mObjectToLaunch.transform.localPosition = mObjectToLaunchRealWorldPosition + startPosition;
		mInterrupted = false;
		mDelayTime = 0f;
	}

	/// <summary>
	/// Consumes the stop request and frees the pusher; the launched object is hidden wherever the
	/// interrupted lerp left it.
	/// </summary>
	void InterruptPusher() {
		mInterrupted = false;
		mDelayTime = 0f;
		mPerformingAction = false;
		mObjectToLaunch.gameObject.SetActive(false);
	}

	/// <summary>
	/// Also stops the steam and charge effects, so every toggle or reset starts with them off.
	/// </summary>
	void EnablePusherVisuals(bool pusherEnabled) {
		mPusherOn.SetActive (pusherEnabled);
		mPusherOff.SetActive (!pusherEnabled);

		if (pusherEnabled) {
			mCurrentPusherObject = mPusherOn;
		} else {
			mCurrentPusherObject = mPusherOff;
		}

		mSteamParticle.Stop();
		mChargeParticle.Stop();
	}
}

/*
 * Moves a robot between two linked pads. On each commands-run event, an active pad checks whether
 * a robot stands on it; if neither pad of the pair is marked triggered, it starts the transfer and
 * marks both pads. Each pad clears its own mark during its check once no robot stands on either
 * pad, so a robot arriving on the far pad does not bounce straight back. The transfer coroutine
 * delays the game, hides the robot, moves it to the linked pad, highlights the landing column and
 * shows the robot again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Teleporter : Obstacle {
	[SerializeField]
	private Teleporter mLinkedTeleporter;

	[SerializeField]
	private ParticleSystem mTeleportAnimation;
	[SerializeField]
	private GameObject mTeleporterOnObject;
	[SerializeField]
	private GameObject mTeleporterOffObject;

	[SerializeField]
	private PlayAudioClipActionHolder mTeleportOutAudio;
	[SerializeField]
	private PlayAudioClipActionHolder mTeleportInAudio;

	/// <summary>
	/// Set on both pads when a transfer starts; cleared by resets, toggles, or a check that finds
	/// no robot on either pad.
	/// </summary>
	public bool mTriggeredTeleporter;
	protected override void Start () {
		base.Start ();
		gameMaster.RegisterCommandsRunListener (CheckForTeleporter);

		if (mIsActivated) {
			mTeleporterOnObject.SetActive (true);
			mTeleporterOffObject.SetActive (false);
		} else {
			mTeleporterOnObject.SetActive (false);
			mTeleporterOffObject.SetActive (true);
		}
	}

	void OnDestroy() {
		if (gameMaster != null) {
			gameMaster.UnregisterCommandsRunListener (CheckForTeleporter);
		}
	}

	public override void CompleteLevelReset() {
		base.CompleteLevelReset ();

		mTriggeredTeleporter = false;
	}

	public override void ToggleObstacle() {
		base.ToggleObstacle ();

		mTriggeredTeleporter = false;

		if (mIsActivated) {
			mTeleporterOnObject.SetActive (true);
			mTeleporterOffObject.SetActive (false);
		} else {
			mTeleporterOnObject.SetActive (false);
			mTeleporterOffObject.SetActive (true);
		}
	}

	private void CheckForTeleporter() {
		if (!mIsActivated) {
			return;
		}

		bool playerOnEitherTeleporter = false;

		foreach (CompubotPlayer player in gameMaster.PlayerList) {
			// All robots are scanned first, so the flag reflects whether any robot occupies either
			// pad.
			if (mLinkedTeleporter.mCurrentPosition == player.mCurrentPosition || mCurrentPosition == player.mCurrentPosition) {
				playerOnEitherTeleporter = true;
			}
		}

		if (mTriggeredTeleporter) {
			mTriggeredTeleporter = playerOnEitherTeleporter;
		}

		foreach (CompubotPlayer player in gameMaster.PlayerList) {
			

			// Only this pad's own position starts a transfer, and at most one robot per check,
			// because the method returns after the first.
			if (mCurrentPosition == player.mCurrentPosition && !mTriggeredTeleporter && !mLinkedTeleporter.mTriggeredTeleporter) {
				StartCoroutine (PlayTeleportCoroutine (player));

				mTriggeredTeleporter = true;
				mLinkedTeleporter.mTriggeredTeleporter = true;

				Debugger.Log("Teleporting player: " + player.name);
				return;
			}
		}
	}

	private IEnumerator PlayTeleportCoroutine(CompubotPlayer player) {
		// The waits below add up to 1.5 s (0.25 + 1 + 0.25), within the 2 seconds requested from
		// DelayGame.
		gameMaster.DelayGame (2f);

		yield return Managers.TimeManager.WaitForTime (.25f);

		if (mTeleportAnimation != null) {
			mTeleportAnimation.Play ();
		}

		if (mTeleportOutAudio != null) {
			mTeleportOutAudio.ExecuteAction ();
		}

		player.ShowPlayerModel (false);

		yield return Managers.TimeManager.WaitForTime (1f);

		// Effects and audio on the arrival side come from the linked pad's own fields.
		player.SetToPosition (mLinkedTeleporter, false,.5f);

		if (mLinkedTeleporter.mTeleportAnimation != null) {
			mLinkedTeleporter.mTeleportAnimation.Play ();
		}

		if (mLinkedTeleporter.mTeleportInAudio != null) {
			mLinkedTeleporter.mTeleportInAudio.ExecuteAction ();
		}

		// Looked up at the robot's grid position after SetToPosition; a missing block only logs a
		// warning, and the sequence continues.
		LevelBlock block = mSnapToGrid.myGrid.GetLevelBlockFromPosition (player.mCurrentPosition);

		if (block != null) {
			if (block.LevelBlockMesh != null) {
				mSnapToGrid.myGrid.HighlightLevelBlocksInColumn (player.mCurrentPosition);
			}
		} else {
			Debugger.LogWarning ("Teleporter teleported onto a place with no levelblock");
		}

		if (mTeleportAnimation != null) {
			mTeleportAnimation.Stop ();
		}

		yield return Managers.TimeManager.WaitForTime (.25f);

		player.ShowPlayerModel (true);

		if (mLinkedTeleporter.mTeleportAnimation != null) {
			mLinkedTeleporter.mTeleportAnimation.Stop ();
		}
	}
}

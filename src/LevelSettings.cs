/*
 * Holds per-level settings: a serialized set of command-restriction flags exposed through a
 * getter, and an optional extra win condition that requires every listed ActivateBlock to be
 * activated. Awake checks the setup once, and CheckWinCondition is then polled to test the extra
 * condition.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelSettings : MonoBehaviour
{
    [System.Serializable]
	public class RestrictedCommands 
	{
		[SerializeField]
		public bool mForwardCommand;
		[SerializeField]
		public bool mRightCommand;
		[SerializeField]
		public bool mLeftCommand;
		[SerializeField]
		public bool mActivateCommand;
		[SerializeField]
		public bool mJumpCommand = false;
		[SerializeField]
		public bool mFunctionCommand = false;
	}

	[SerializeField]
	private RestrictedCommands mRestrictedCommands;
	public RestrictedCommands GetRestrictedCommands {
		get {
			return mRestrictedCommands;
		}
	}

	[SerializeField]
	private bool mExtraWinConditionEnabled;
	[SerializeField]
	private List<ActivateBlock> mBlocksRequired;

	void Awake() {
		// An enabled condition with an empty block list is logged and switched off, so
		// CheckWinCondition then returns false instead of reporting a win with nothing to
		// activate.
		if (mExtraWinConditionEnabled && mBlocksRequired.Count == 0) {
			Debug.LogError ("Extra win condition enabled without having any extra blocks, please disable extra win condition");

			mExtraWinConditionEnabled = false;
		}

		// Null entries are only logged here and stay in the list.
		foreach (ActivateBlock block in mBlocksRequired) {
			if (block == null) {
				Debug.LogError ("Activate block is null, please set it or remove it");
			}
		}
	}
		
	/// <summary>
	/// Returns false while the extra condition is disabled; otherwise it returns true only when
	/// every listed block reports IsActivated. The loop does not stop at the first inactive block,
	/// so it writes one log line per inactive block.
	/// </summary>
	public bool CheckWinCondition() {
		if (!mExtraWinConditionEnabled) {
			return false;
		}

		bool allBlocksActivated = true;

		if (mBlocksRequired.Count > 0) {
			foreach (ActivateBlock block in mBlocksRequired) {
				if (!block.IsActivated) {
					allBlocksActivated = false;
					Debug.Log ("Found a block that was not activated yet. Go back and activate it to win");
				}
			}
		} else {
			allBlocksActivated = true;
		}

		return allBlocksActivated;
	}
}

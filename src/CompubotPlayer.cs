/*
 * Controls the player or robot character. On start it replaces any model already assigned with one
 * built from the selected robot's prefab. It places itself at saved or level-object positions,
 * raised above the tile. On destruction it notifies the game master, waits, spawns a particle
 * effect and hides itself. The logical position in mCurrentPosition is tracked separately from the
 * world transform.
 */
using UnityEngine;
using System.Collections;

public class CompubotPlayer : MonoBehaviour
{
	[SerializeField] private PalAnimatorController mPalAnimator;
	[SerializeField] private ParticleSystem mDestroyedParticlePrefab;
	[SerializeField] private bool mIsPlayer = true;

	[SerializeField] public Vector3 mCurrentPosition = Vector3.zero;
	[SerializeField] public Vector3 mSavedPosition = Vector3.zero;
	[SerializeField] public Vector3 mSavedRealWorldPosition = Vector3.zero;
	[SerializeField] public Vector3 mSavedOrientation = Vector3.zero;
	[SerializeField] private Vector3 mPredictedPosition = Vector3.zero;

	public PalAnimatorController PalAnimator
	{
		get
		{
			return mPalAnimator;
		}
	}

	public void SetPredictedPosition(Vector3 position)
	{
		mPredictedPosition = position;
	}

	// Use this for initialization
	void Start ()
	{
		ChooseCharacterModel ();
	}

	/// <summary>
	/// Any model already assigned is destroyed first. The RoboMouse or PAL prefab is then chosen
	/// from the selected robot and parented here with its local pose zeroed. The animator is looked
	/// for on the root, then in its children.
	/// </summary>
	private void ChooseCharacterModel()
	{
		if(mPalAnimator != null)
		{
			Destroy (mPalAnimator.gameObject);
		}

		GameObject playerObject = null;

		if(Managers.SelectedRobot.IsUsingRoboMouse)
		{
			playerObject = UnityLib.SceneUtil.InstantiatePrefabAtTransform (Managers.SelectedRobot.RoboMousePrefab, this.transform, false);
		}
		else
		{
			playerObject = UnityLib.SceneUtil.InstantiatePrefabAtTransform (Managers.SelectedRobot.PALPlayerPrefab, this.transform, false);
		}

		if(playerObject == null)
		{
			Debug.LogError ("Could not create player object");
			return;
		}

		playerObject.transform.localPosition = Vector3.zero;
		playerObject.transform.localRotation = Quaternion.identity;

		mPalAnimator = playerObject.GetComponent<PalAnimatorController> ();
		if(mPalAnimator == null)
		{
			mPalAnimator = playerObject.transform.GetComponentInChildren<PalAnimatorController> ();
		}

		if(mPalAnimator == null)
		{
			Debug.LogError ("Could not find Pal Animator on created player object prefab");
		}
	}

	/// <summary>
	/// Restores the saved orientation, world position and logical position, then lifts the
	/// character so its renderer's bottom rests on the tile top. For example, tileHeight 0.5 and a
	/// bounds half-height of 0.4 give a lift of 0.9 on y.
	/// </summary>
	public void SetToStartPosition(float tileHeight)
	{
		this.transform.eulerAngles = mSavedOrientation;
		this.transform.position = mSavedRealWorldPosition;
		mCurrentPosition = mSavedPosition;

		Renderer characterRenderer = this.GetComponentInChildren<Renderer> ();
		if(characterRenderer != null)
		{
			this.transform.position += new Vector3 (0, tileHeight + characterRenderer.bounds.extents.y, 0);
		}
	}

	/// <summary>
	/// Sets the player to the given position, including orientation taken from the LevelObject
	/// </summary>
	/// <param name="levelObject">Level object to take the position from.</param>
	public void SetToPosition (LevelObject levelObject, bool keepPlayerOrientation = false, float tileHeight = 0.5f)
	{
		if(!keepPlayerOrientation)
		{
			this.transform.eulerAngles = levelObject.transform.eulerAngles;
		}
		this.transform.position = levelObject.transform.position;
		mCurrentPosition = levelObject.mCurrentPosition;

		// Without a renderer, the character stays at the object's position with no vertical lift.
		Renderer characterRenderer = this.GetComponentInChildren<Renderer> ();
		if (characterRenderer != null)
		{
			this.transform.position += new Vector3 (0, tileHeight + characterRenderer.bounds.extents.y, 0);
		}
	}
	
	public void DestroyPlayer(float timeToWait = 0)
	{
		StartCoroutine (DestroyPlayerCoroutine (timeToWait));
	}

	IEnumerator DestroyPlayerCoroutine(float timeToWait)
	{
		// The game master is told at once, with the same delay, before this coroutine waits it
		// out.
		CompubotGameMaster.instance.DestroyPlayer (timeToWait);
		yield return Managers.TimeManager.WaitForTime (timeToWait);
		if(mDestroyedParticlePrefab != null)
		{
			// The effect is parented to this object's parent, not to this object, so deactivating
			// this object does not hide it. It is then moved to this object's world position.
			GameObject destroyedParticleObject = UnityLib.SceneUtil.InstantiatePrefabAtTransform (mDestroyedParticlePrefab, this.transform.parent.transform, false);
			destroyedParticleObject.transform.position = this.transform.position;
		}
		this.gameObject.SetActive (false);
	}

	public void ShowPlayerModel(bool showModel)
	{
        mPalAnimator.gameObject.SetActive(showModel);
    }
}

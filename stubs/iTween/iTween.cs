// Stand-in for the iTween asset: MoveTo (to a position or along a path), Hash, Stop, EaseType. Own code.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each MoveTo adds one iTween component. That component waits out the delay, then in Update eases
/// the object along straight segments from its start position, and destroys itself before sending
/// oncomplete. iTween's own paths follow a curve instead.
/// </summary>
public class iTween : MonoBehaviour {
	public enum EaseType { linear, easeInOutCubic, easeOutExpo }

	Vector3[] mTargets;
	Vector3[] mPoints;
	float[] mLengths;
	float mTotalLength;
	bool mIsLocal;
	float mTime = 1f, mSpeed, mDelay, mElapsed;
	EaseType mEaseType = EaseType.easeOutExpo;
	string mOnComplete;
	GameObject mOnCompleteTarget;
	object mOnCompleteParams;
	bool mDone;

	public static Hashtable Hash(params object[] args) {
		var hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	/// <summary>
	/// Reads only the path, position, islocal, time, speed, delay, easetype and oncomplete keys;
	/// any other iTween arguments are ignored.
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args) {
		Stop(target);
		var a = new Hashtable();
		foreach (DictionaryEntry e in args) a[e.Key.ToString().ToLowerInvariant()] = e.Value;
		var tween = target.AddComponent<iTween>();
		tween.mTargets = a.ContainsKey("path") ? (Vector3[])a["path"] : new[] { (Vector3)a["position"] };
		tween.mIsLocal = a.ContainsKey("islocal") && (bool)a["islocal"];
		if (a.ContainsKey("time")) tween.mTime = Convert.ToSingle(a["time"]);
		if (a.ContainsKey("speed")) tween.mSpeed = Convert.ToSingle(a["speed"]);
		if (a.ContainsKey("delay")) tween.mDelay = Convert.ToSingle(a["delay"]);
		if (a.ContainsKey("easetype")) {
			object ease = a["easetype"];
			tween.mEaseType = ease is EaseType ? (EaseType)ease : (EaseType)Enum.Parse(typeof(EaseType), ease.ToString(), true);
		}
		tween.mOnComplete = a["oncomplete"] as string;
		tween.mOnCompleteTarget = a.ContainsKey("oncompletetarget") ? (GameObject)a["oncompletetarget"] : target;
		tween.mOnCompleteParams = a["oncompleteparams"];
	}

	public static void Stop(GameObject target) {
		foreach (iTween tween in target.GetComponents<iTween>()) {
			tween.mDone = true;
			Destroy(tween);
		}
	}

	Vector3 CurrentPosition {
		get { return mIsLocal ? transform.localPosition : transform.position; }
		set { if (mIsLocal) transform.localPosition = value; else transform.position = value; }
	}

	void Begin() {
		mPoints = new Vector3[mTargets.Length + 1];
		mPoints[0] = CurrentPosition;
		mTargets.CopyTo(mPoints, 1);
		mLengths = new float[mTargets.Length];
		for (int i = 0; i < mLengths.Length; i++) {
			mLengths[i] = Vector3.Distance(mPoints[i], mPoints[i + 1]);
			mTotalLength += mLengths[i];
		}
		if (mSpeed > 0) mTime = mTotalLength / mSpeed;
	}

	Vector3 PointAt(float fraction) {
		float distance = fraction * mTotalLength;
		for (int i = 0; i < mLengths.Length - 1; i++) {
			if (distance <= mLengths[i]) return Vector3.Lerp(mPoints[i], mPoints[i + 1], mLengths[i] > 0 ? distance / mLengths[i] : 1f);
			distance -= mLengths[i];
		}
		int last = mLengths.Length - 1;
		return Vector3.Lerp(mPoints[last], mPoints[last + 1], mLengths[last] > 0 ? distance / mLengths[last] : 1f);
	}

	float Ease(float t) {
		switch (mEaseType) {
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(2f - 2f * t, 3) / 2f;
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10f * t);
			default: return t;
		}
	}

	void Update() {
		if (mDone) return;
		if (mDelay > 0f) {
			mDelay -= Time.deltaTime;
			return;
		}
		if (mPoints == null) Begin();
		mElapsed += Time.deltaTime;
		float t = mTime > 0f ? Math.Min(mElapsed / mTime, 1f) : 1f;
		CurrentPosition = PointAt(Ease(t));
		if (t < 1f) return;
		mDone = true;
		Destroy(this);
		if (!string.IsNullOrEmpty(mOnComplete)) mOnCompleteTarget.SendMessage(mOnComplete, mOnCompleteParams, SendMessageOptions.DontRequireReceiver);
	}
}

// Stand-in for UnityEngine (Unity 5.4): Animator and legacy Animation as state records; each state lasts a placeholder length. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		string mName;
		internal AnimatorStateInfo(string name, float normalizedTime, float length) { mName = name; this.normalizedTime = normalizedTime; this.length = length; }
		public bool IsName(string name) { return name == mName; }
		public float normalizedTime { get; private set; }
		public float length { get; private set; }
	}

	public class Animator : Behaviour
	{
		public static float StateLength = 1f;
		Dictionary<string, bool> mBools = new Dictionary<string, bool>();
		[NonSerialized] string mState = "Entry";
		[NonSerialized] float mEntered, mBase;

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			mState = stateName;
			mEntered = Time.time;
			mBase = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}

		/// <summary>
		/// Unlike Unity, where SetTrigger sets a parameter for transitions to consume, this plays
		/// the state named like the trigger.
		/// </summary>
		public void SetTrigger(string name) { Play(name); }
		public void SetBool(string name, bool value) { mBools[name] = value; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(mState, mBase + (Time.time - mEntered) / StateLength, StateLength);
		}
	}

	public sealed class AnimationClip : Object { }

	[Serializable]
	public sealed class AnimationState
	{
		[SerializeField] string mName;
		[SerializeField] float mSpeed = 1f;
		[SerializeField] float mLength = 1f;
		internal AnimationState(string name) { mName = name; mLength = Animator.StateLength; }
		public string name { get { return mName; } }
		public float speed { get { return mSpeed; } set { mSpeed = value; } }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		[SerializeField] List<AnimationState> mStates = new List<AnimationState>();

		public AnimationState this[string name] { get { return mStates.Find(s => s.name == name); } }
		/// <summary>
		/// The clip is ignored, and the state's length comes from Animator.StateLength.
		/// </summary>
		public void AddClip(AnimationClip clip, string newName) { mStates.Add(new AnimationState(newName)); }
		public IEnumerator GetEnumerator() { return mStates.GetEnumerator(); }

	}
}

// Stand-in for UnityEngine (Unity 5.4): coroutines and yield instructions, AsyncOperation. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// Here this resumes once per frame, right after the single FixedUpdate broadcast. Unity may
	/// run zero or several fixed steps in one frame.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool mDone;
		public bool isDone => mDone;
		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour mOwner;
		internal readonly IEnumerator mRoutine;
		readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		readonly List<Coroutine> mWaiters = new List<Coroutine>();
		internal object mWait;
		internal int mWaitFrame;
		internal double mWaitUntil;
		internal bool mDone;
		int mStamp;
		static int sStamp;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { mOwner = owner; mRoutine = routine; mStack.Push(routine); }

		internal void Stop()
		{
			mDone = true;
			mOwner.mCoroutines.Remove(this);
		}

		// Runs the routine up to its next yield.
		internal void Advance()
		{
			while (!mDone)
			{
				if (mStack.Count == 0) { Stop(); foreach (Coroutine p in mWaiters.ToArray()) if (!p.mDone && p.mOwner.mGameObject.IsRunning) p.Advance(); return; }
				IEnumerator e = mStack.Peek();
				bool moved;
				try { moved = e.MoveNext(); }
				catch (Exception ex) { Stop(); Engine.Report(ex); return; }
				if (mDone) return;
				if (!moved) { mStack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator nested) { mStack.Push(nested); continue; }
				mWait = y;
				mWaitFrame = Engine.sInFrame ? Time.frameCount : Time.frameCount - 1;
				mStamp = ++sStamp;
				if (y is WaitForSeconds w) mWaitUntil = Time.sTime + w.mSeconds - 1e-5;
				if (y is Coroutine c) { if (c.mDone) mWait = null; else c.mWaiters.Add(this); }
				return;
			}
		}

		// Resumes the coroutines of the given phase: 0 after Update, 1 after FixedUpdate, 2 at the end of the frame.
		internal static void Resume(int phase)
		{
			int start = sStamp;
			foreach (Coroutine c in Engine.sCoroutines.ToArray())
			{
				if (c.mDone || c.mStamp > start) continue;
				if (!c.mOwner.mGameObject.IsRunning || c.mOwner.mDestroyed) { c.Stop(); continue; }
				object w = c.mWait;
				bool go = phase == 2 ? w is WaitForEndOfFrame
					: phase == 1 ? w is WaitForFixedUpdate
					: c.mWaitFrame < Time.frameCount && (w is WaitForSeconds ? Time.sTime >= c.mWaitUntil : w is AsyncOperation op ? op.isDone : !(w is WaitForEndOfFrame || w is WaitForFixedUpdate || w is Coroutine));
				if (go) c.Advance();
			}
		}
	}
}

// Stand-in for UnityEngine.Events (Unity 5.4): UnityEvent and UnityAction. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		List<UnityAction> mCalls;
		List<UnityAction> Calls { get { return mCalls ?? (mCalls = new List<UnityAction>()); } }
		public void AddListener(UnityAction call) { Calls.Add(call); }
		public void RemoveListener(UnityAction call) { Calls.Remove(call); }
		public void RemoveAllListeners() { Calls.Clear(); }
		public void Invoke() { foreach (var c in Calls.ToArray()) c(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0>
	{
		List<UnityAction<T0>> mCalls;
		List<UnityAction<T0>> Calls { get { return mCalls ?? (mCalls = new List<UnityAction<T0>>()); } }
		public void AddListener(UnityAction<T0> call) { Calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Calls.Remove(call); }
		public void RemoveAllListeners() { Calls.Clear(); }
		public void Invoke(T0 arg0) { foreach (var c in Calls.ToArray()) c(arg0); }
	}
}

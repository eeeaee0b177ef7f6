// Stand-in for UnityEngine.Events (Unity 5.4): UnityEvent and UnityAction. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		List<UnityAction> mCalls;
		List<UnityAction> Calls { get { return mCalls ?? (mCalls = new List<UnityAction>()); } }
		public void AddListener(UnityAction call) { Calls.Add(call); }
		public void Invoke() { foreach (var c in Calls.ToArray()) c(); }
	}
}

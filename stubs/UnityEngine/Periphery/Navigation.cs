// Stand-in for UnityEngine (Unity 5.4): NavMeshAgent walking straight to its destination, no nav mesh. Not Unity's code.
namespace UnityEngine
{
	public sealed class NavMeshAgent : Behaviour
	{
		[SerializeField] float mSpeed = 3.5f;
		[System.NonSerialized] bool mHasPath, mStopped;
		[System.NonSerialized] Vector3 mDestination;
		/// <summary>
		/// Fixed at false here, while Unity reports true once a change to the nav mesh outdates the
		/// current path.
		/// </summary>
		public bool isPathStale { get { return false; } }
		public float remainingDistance { get { return mHasPath ? Vector3.Distance(transform.position, mDestination) : 0f; } }
		public Vector3 velocity { get; private set; }

		public bool SetDestination(Vector3 target)
		{
			if (!isActiveAndEnabled) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
			mDestination = target; mHasPath = true; return true;
		}
		public void Stop() { mStopped = true; velocity = Vector3.zero; }
		public bool Warp(Vector3 newPosition) { transform.position = newPosition; mHasPath = false; velocity = Vector3.zero; return true; }

		void Update()
		{
			if (!mHasPath || mStopped) return;
			Vector3 to = mDestination - transform.position;
			float d = to.magnitude, step = mSpeed * Time.deltaTime;
			if (d <= 0f) { mHasPath = false; velocity = Vector3.zero; return; }
			Vector3 dir = to * (1f / d);
			transform.position += dir * System.Math.Min(step, d);
			velocity = dir * mSpeed;
		}
	}
}

// Stand-in for Vuforia's VuforiaBehaviour: marks the AR camera; nothing is tracked.
using UnityEngine;

namespace Vuforia {
	public class VuforiaBehaviour : MonoBehaviour {
	}
}

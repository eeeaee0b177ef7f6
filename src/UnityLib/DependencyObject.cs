using UnityEngine;

namespace UnityLib
{
	// Marks a scene object that the managers are given as a dependency when they are created.
	public class DependencyObject : MonoBehaviour
	{
	}
}

/*
 * A MonoBehaviour with no members of its own, for marking GameObjects.
 */
using UnityEngine;

namespace UnityLib
{
	public class DependencyObject : MonoBehaviour
	{
	}
}

/*
 * Contract for managers that are handed an array of GameObjects as their dependencies.
 */
using UnityEngine;

namespace UnityLib
{
	public interface IDependentManager
	{
		void SetDependencies(GameObject[] dependencyObjects);
	}
}

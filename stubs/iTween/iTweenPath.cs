// Stand-in for the iTween Path Editor's iTweenPath: a named list of path nodes. Own code.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour {
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	public static Vector3[] GetPath(string requestedName) {
		foreach (iTweenPath path in FindObjectsOfType<iTweenPath>()) {
			if (path.enabled && string.Equals(path.pathName, requestedName, System.StringComparison.OrdinalIgnoreCase)) return path.nodes.ToArray();
		}
		Debug.LogWarning("iTweenPath: no active path named " + requestedName);
		return null;
	}
}

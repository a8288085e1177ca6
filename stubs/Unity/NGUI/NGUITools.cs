// Stand-in for NGUI's NGUITools (not the real NGUI).
using UnityEngine;

public static class NGUITools
{
	// A copy of the prefab under the parent, keeping the prefab's name, at the parent's origin.
	public static GameObject AddChild (GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate (prefab);
		go.name = prefab.name;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = new Vector3 (1f, 1f, 1f);
		return go;
	}
}

/*
 * Each time the object is enabled, creates a copy of the prefab as its child with a reset local
 * transform, and destroys that copy when disabled.
 */
using UnityEngine;

public class DGAutoLoader : MonoBehaviour
{
	public GameObject prefabForLoad;
	private GameObject child;

	public void OnEnable ()
	{
		child = Instantiate (prefabForLoad);
		var tr = child.transform;
		tr.SetParent (this.gameObject.transform);
		tr.localScale = Vector3.one;
		tr.localPosition = Vector3.zero;
		tr.localRotation = Quaternion.identity;
	}

	public void OnDisable ()
	{
		Destroy (child);
	}
}

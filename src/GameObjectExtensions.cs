/*
 * Sets a named layer on a GameObject and every descendant, inactive ones included; a null object
 * is ignored.
 */
using UnityEngine;

public static class GameObjectExtensions {
	public static void SetLayerRecursively(this GameObject gameObject, string layerName) {
		var layer = LayerMask.NameToLayer(layerName);
		if(gameObject == null)
			return;
		var transforms = gameObject.GetComponentsInChildren<Transform>(true);
		foreach(Transform transform in transforms) {
			transform.gameObject.layer = layer;
		}
	}
}

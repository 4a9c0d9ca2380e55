/*
 * Applies the configured sorting layer and order to the sibling TrailRenderer at start.
 */
using UnityEngine;

public class SetTrailSortOrder : MonoBehaviour {
	public int sortOrder;
	public string sortLayer;

	void Start() {
		var trail = GetComponent<TrailRenderer>();
		trail.sortingOrder = sortOrder;
		trail.sortingLayerName = sortLayer;
	}
}

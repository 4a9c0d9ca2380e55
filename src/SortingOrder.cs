/*
 * Applies a sorting layer and order once at Awake to the first renderer found on the object,
 * checked as mesh, skinned mesh, line, then particle system.
 */
using UnityEngine;
using TMPro;

public class SortingOrder : MonoBehaviour {
	public string sortLayer;
	public int sortOrder;

	SkinnedMeshRenderer skinnedMeshRenderer;
	MeshRenderer meshRenderer;
	LineRenderer lineRenderer;
	ParticleSystem particles;
	TextMeshProUGUI labelRenderer;

	void Awake() {
		skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
		meshRenderer = GetComponent<MeshRenderer>();
		lineRenderer = GetComponent<LineRenderer>();
		particles = GetComponent<ParticleSystem>();

		if(meshRenderer != null) {
			meshRenderer.sortingLayerName = sortLayer;
			meshRenderer.sortingOrder = sortOrder;					
		} else if (skinnedMeshRenderer != null) {
			skinnedMeshRenderer.sortingLayerName = sortLayer;
			skinnedMeshRenderer.sortingOrder = sortOrder;
		} else if (lineRenderer != null) {
			lineRenderer.sortingLayerName = sortLayer;
			lineRenderer.sortingOrder = sortOrder;
		} else if (particles != null) {
			// ParticleSystem has no sorting fields, so they are set on its attached Renderer.
			particles.GetComponent<Renderer>().sortingLayerName = sortLayer;
			particles.GetComponent<Renderer>().sortingOrder = sortOrder;
		}	
	}
}

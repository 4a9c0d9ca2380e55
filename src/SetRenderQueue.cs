/*
 * Sets the render queue at start on the renderer's shared material, affecting all its users, or on
 * its own instance.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour {
	public bool sharedMaterial;
	public int queue;
	Material queueMaterial;

	void Start() {
		if(sharedMaterial) {
			queueMaterial = GetComponent<Renderer>().sharedMaterial;
		} else {
			queueMaterial = GetComponent<Renderer>().material;
		}
		queueMaterial.renderQueue = queue;
	}
}

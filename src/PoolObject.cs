using UnityEngine;

public class PoolObject : MonoBehaviour {
	public Rigidbody2D objectRigidbody;
	public Powerup powerup;

	Transform objectRoot;
	Quaternion startRot;
	Vector3 startScale;

	/// <summary>
	/// Must run before the first Reset; stores the parent, world rotation and local scale to
	/// restore.
	/// </summary>
	public void Setup() {
		objectRoot = transform.parent;
		startRot = transform.rotation;
		startScale = transform.localScale;
	}

	public void Reset() {
		// Reparented first, so the scale restored below is not recalculated by SetParent.
		transform.SetParent(objectRoot);
		transform.rotation = startRot;
		transform.localScale = startScale;
		// Returning to the pool also deactivates the object.
		gameObject.SetActive(false);
	}
}

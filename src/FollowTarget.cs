using UnityEngine;

public class FollowTarget : MonoBehaviour {
	public Transform target;
	public string targetName;
	public Vector3 offset;

	// Use this for initialization
	void Start ()
	{
		// Looks up the target by name once at Start, and only when none is assigned.
		if(!target) {
			target = GameObject.Find(targetName).transform;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (target) {
			transform.position = target.position + offset;	
		}
	}
}

using UnityEngine;

public class RandomizeAnimationStart : MonoBehaviour {
	// Use this for initialization
	void Start ()
	{
		// A random start time keeps copies of this animation out of step.
		GetComponent<Animator>().SetTime(Random.Range(0.0f, 1.0f));
	}
}

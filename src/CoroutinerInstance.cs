using System.Collections;
using UnityEngine;

public class CoroutinerInstance : MonoBehaviour {
	void Awake() {
		DontDestroyOnLoad(this);
	}

	public Coroutine ProcessWork(IEnumerator iterationResult) {
		return StartCoroutine(DestroyWhenComplete(iterationResult));
	}

	/// <summary>
	/// Destroys the host object only after the wrapped coroutine has finished.
	/// </summary>
	public IEnumerator DestroyWhenComplete(IEnumerator iterationResult) {
		yield return StartCoroutine(iterationResult);
		Destroy(gameObject);
	}
}

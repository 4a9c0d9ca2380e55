/*
 * Hosts a coroutine that survives scene loads and destroys its own GameObject once the wrapped
 * routine finishes.
 */
using System.Collections;
using UnityEngine;

public class CoroutinerInstance : MonoBehaviour {
	void Awake() {
		DontDestroyOnLoad(this);
	}

	public Coroutine ProcessWork(IEnumerator routine) {
		return StartCoroutine(DestroyWhenComplete(routine));
	}

	public IEnumerator DestroyWhenComplete(IEnumerator routine) {
		yield return StartCoroutine(routine);
		Destroy(gameObject);
	}
}

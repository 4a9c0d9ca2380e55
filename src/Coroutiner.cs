/*
 * Runs a coroutine with no caller-owned MonoBehaviour by creating a new host object that removes
 * itself when the routine ends.
 */
using System.Collections;
using UnityEngine;

public class Coroutiner {

	public static Coroutine StartCoroutine(IEnumerator routine) {
		GameObject coroutineObject = new GameObject("Coroutiner");
		CoroutinerInstance coroutineInstance = coroutineObject.AddComponent(typeof(CoroutinerInstance)) as CoroutinerInstance;

		return coroutineInstance.ProcessWork(routine);
	}
}

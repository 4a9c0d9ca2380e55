/*
 * Holds a debug-mode flag and exposes the most recently awakened instance statically.
 */
using UnityEngine;

public class DebugManager : MonoBehaviour {

	public static DebugManager Instance;

	public bool enableDebugMode = false;

	void Awake () {
		Instance = this;
	}
}

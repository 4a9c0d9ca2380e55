/*
 * Measures average frame rate during a player's first session and turns on energy saving when it
 * is low.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class FpsChecker : MonoBehaviour {
	private int frames = 0;
	private float currentAvgFPS;
	private float startTimer = 4;
	private float calculateTimer = 6;
	// Use this for initialization
	void Start ()
	{
		int sessions = MonetizationManager.Instance.sessionCount;
		if(sessions > 1) {
			Destroy(gameObject);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The 4-second warm-up counts down only during play with no menu open.
		if(startTimer > 0 && (GameplayManager.Instance.GetState() == GameplayState.playing && !UIManager.Instance.IsAnyMenuActive())) {
			startTimer -= Time.deltaTime;
		}

		if(startTimer <= 0) {
			float deltaFPS = 1.0f/Time.deltaTime;
			frames++;
			// Running mean of per-frame FPS: samples 60 then 40 give 60, then 60 + (40 - 60) / 2 =
			// 50.
			currentAvgFPS += (deltaFPS - currentAvgFPS) / frames;
			calculateTimer -= Time.deltaTime;
			if(calculateTimer <= 0) {
				// After 6 seconds of sampling, 50 or less sets conserveEnergy; either way the
				// checker removes itself.
				if(currentAvgFPS <= 50) {
					GameManager.Instance.conserveEnergy = true;
				}
				Destroy(gameObject);
			}
		}
	}
}

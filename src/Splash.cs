/*
 * Keeps the splash object alive across the async load of the Startup scene, then lets its animator
 * finish and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Splash : MonoBehaviour {
	public Animator splashAnimator; 
	bool loaded;

	GameObject rootGameObject;

	AsyncOperation loadOperation;

	// Use this for initialization
	void Awake ()
	{
		rootGameObject = transform.root.gameObject;
		DontDestroyOnLoad(rootGameObject);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The animator stays frozen until Unity's own splash screen has finished.
		if(UnityEngine.Rendering.SplashScreen.isFinished) {
			splashAnimator.speed = 1.0f;
		} else {
			splashAnimator.speed = 0;
		}

		// Reaching the Done state destroys the whole root; before that, Loaded is set each frame
		// once loading ends.
		if(splashAnimator.GetCurrentAnimatorStateInfo(0).IsName("Done")) {
			Destroy(rootGameObject);
		} else if (loaded) {
			splashAnimator.SetBool("Loaded", true);
		}	
	}


	public IEnumerator StartLoading() {
		loadOperation = SceneManager.LoadSceneAsync("Startup");
		while(!loadOperation.isDone) {
			yield return loadOperation;
		}
		loaded = true;
	}
}

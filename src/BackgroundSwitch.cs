/*
 * Tracks a background fade: FadeIn sets the loading flag and starts the fade, and LoadingComplete
 * clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundSwitch : MonoBehaviour
{
	public Animator fade;

	bool isLoading = false;

	public void FadeIn(){
		isLoading = true;
		fade.SetTrigger("In");
	}

	public void Load(){
		GameManager.Instance.SetBackground(false);
	}

	public void LoadingComplete(){
		isLoading = false;
	}

	public bool IsLoading(){
		return isLoading;
	}
}

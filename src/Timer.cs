/*
 * Shows a countdown that follows a platform and animates out when time runs out or the platform is
 * gone. SetTarget starts it; there is no Update, so an owner must call Tick each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour {
	public Image progress;
	public SpriteRenderer frame;

	int yPosition;
	Transform target;
	Vector3 targetOffset;
	Animator timerAnimator;
	float timer = 0;
	float totalTime;
	bool movingOut = false;

	void Awake() {
		timerAnimator = GetComponent<Animator>();
		gameObject.SetActive(false);
	}
	
	public void Tick() {
		if(movingOut) {
			return;
		}

		// The platform's rounded y is fixed at SetTarget; a move to another whole-unit height
		// hides the timer at once.
		if(target && Mathf.RoundToInt(target.position.y) != yPosition) {
			Deactivate();
			return;
		}

		if(timer > 0) {
			timer -= Time.deltaTime;
			if(timer <= 0) {
				timer = 0;
				movingOut = true;
				timerAnimator.SetTrigger("Out");
			}
		}

		if (frame.isVisible) {
			// Fill snaps to steps of 1/20: 3.7 s left of 10 gives 0.37, shown as 0.35.
			progress.fillAmount = Mathf.Round(Mathf.InverseLerp(0,totalTime, timer) * 20f) / 20f;
		}

		if (target) {
			transform.position = target.position + targetOffset;	
		} else {
			movingOut = true;
			timerAnimator.SetTrigger("Out");
		}
	}

	public void SetTarget(Transform platform, float duration, Vector3 offset) {
		targetOffset = offset;
		gameObject.SetActive(true);
		yPosition = Mathf.RoundToInt(platform.position.y);
		totalTime = duration;
		timer = duration;
		target = platform;
		movingOut = false;
	}

	public void TriggerOut() {
		timerAnimator.SetTrigger("Out");
	}

	public Transform GetTarget() {
		return target;
	}

	public void Deactivate() {
		target = null;
		gameObject.SetActive(false);
		movingOut = false;
	}
}

/*
 * Base popup that waits popInDelay, plays its child PopupAnimations and tells UIManager when
 * popping in or out is done. Initialize must come first and hides the popup by scaling it to zero.
 * Setup loads the delay, and Tick counts it down before calling PopIn. PopIn and PopOut toggle the
 * shared popupFade and set real-time deadlines that Tick checks.
 */
using UnityEngine;
public class Popup : MonoBehaviour
{
	public string popupID;
	public bool fadeBackground = true;
	public float popInDelay;
	
	PopupAnimation[] popupAnimations;
	
	float popInTime = 0;
	float popOutTime = 0;

	State currentState;
	
	float delay;
	Animator popupAnimator;

	public enum State{popIn, popOut, waiting};
	
	public virtual void Initialize(){
		popupAnimator = GetComponent<Animator>();
		popupAnimations = GetComponentsInChildren<PopupAnimation>();
		for(int i = 0; i < popupAnimations.Length; i++){
			popupAnimations[i].Initialize();
		}
		transform.localScale = Vector3.zero;
	}

	public virtual void Setup() {
		popInTime = 0;
		popOutTime = 0;
		delay = popInDelay;
		// During the delay, the Animator is held in "Waiting" with "Active" off until Tick turns
		// it on.
		if(delay > 0){
			if(popupAnimator){
				popupAnimator.Play("Waiting", 0, 0);
				popupAnimator.SetBool("Active", false);
			}
		}
	}

	public virtual void Tick(){
		// Deadlines use realtimeSinceStartup while the delay counts down by deltaTime, and a
		// deadline of 0 means none is pending.
		if(delay <= 0){
			if(Time.realtimeSinceStartup > popInTime && popInTime != 0 && currentState == State.popIn){
				UIManager.Instance.PopupHasPopedIn(this);
				currentState = State.waiting;
				popInTime = 0;
			}else if(Time.realtimeSinceStartup > popOutTime && popOutTime != 0 && currentState == State.popOut){
				UIManager.Instance.PopupHasPopedOut(this);
				currentState = State.waiting;
				popOutTime = 0;
			}
		}else{
			delay -= Time.deltaTime;
			if(delay <= 0){
				if(popupAnimator){
					popupAnimator.SetBool("Active", true);
				}
				PopIn();
			}
		}
	}

	public virtual void LateTick(){
	}

	public virtual void PopIn(){
		currentState = State.popIn;
		// Called during a delay, PopIn only records the state; Tick calls it again once the delay
		// runs out.
		if(delay <= 0){
			UIManager.Instance.popupFade.SetBool("active", true);
			for(int i = 0; i < popupAnimations.Length; i++){
				float time = popupAnimations[i].PlayAnimation(PopupAnimation.moveState.PopIn);
				popInTime = Mathf.Max(popInTime, Time.realtimeSinceStartup + time);
			}
		}
	}

	public void PopOut(){
		currentState = State.popOut;
		UIManager.Instance.popupFade.SetBool("active", false);
		for(int i = 0; i < popupAnimations.Length; i++){
			float time = popupAnimations[i].PlayAnimation(PopupAnimation.moveState.PopOut);
			popOutTime = Mathf.Max(popOutTime, Time.realtimeSinceStartup + time);
		}
	}
}

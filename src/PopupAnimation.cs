/*
 * Pops one popup element by switching its Animator's "Active" bool, optionally after a delay, and
 * tells Popup how long the pop lasts. Initialize reads clip lengths, PlayAnimation sets the bool
 * or starts a timer, and Update applies the delayed change.
 */
using UnityEngine;
public class PopupAnimation : MonoBehaviour
{
	public float popInDelay = 0;
	public bool popOutReversed = false;
	public float popOutDelay = 0;

	float popInTimer = 0;
	float popOutTimer = 0;
	Animator myAnimator;
	float popInDuration = 0;
	float popOutDuration = 0;

    public enum moveState{PopIn, PopOut};

	public void Initialize(){
		myAnimator = gameObject.GetComponent<Animator>();
		//set the animation length to all the clips whose name contains In or Out
		AnimationClip[] clips = myAnimator.runtimeAnimatorController.animationClips;
		// A clip whose name contains "Out" sets the out duration, otherwise one containing "In"
		// sets the in duration; the last match wins, plus 0.1 s of margin.
		foreach(AnimationClip clip in clips){
			if(clip.name.Contains("Out")){
				popOutDuration = clip.length + 0.1f;
			}else if(clip.name.Contains("In")){
				popInDuration = clip.length + 0.1f;
			}
		}
	}

	/// <summary>
	/// Enabling drops any delayed change left from before the object was disabled.
	/// </summary>
	void OnEnable(){
		popInTimer = 0;
		popOutTimer = 0;
	}

	void Update(){
		if(popInTimer > 0){
			popInTimer -= Time.deltaTime;
			if(popInTimer <= 0){
				myAnimator.SetBool("Active", true);
				popInTimer = 0;
			}
		}else if(popOutTimer > 0){
			popOutTimer -= Time.deltaTime;
			if(popOutTimer <= 0){
				myAnimator.SetBool("Active", false);
				popOutTimer = 0;
			}
		}
	}

	public float PlayAnimation(moveState state){
		if(state == moveState.PopIn){
			// A pop-out still waiting on its delay would hide the popup after it has popped in.
			popOutTimer = 0;
			if(popInDelay == 0){
				myAnimator.SetBool("Active", true);
			}else{
				myAnimator.SetBool("Active", false);
				popInTimer = popInDelay;
			}
			// For example, a 0.3 s delay and a 0.4 s clip return 0.8.
			return popInDelay + popInDuration;
		}else{
			if(popOutDelay == 0){
				myAnimator.SetBool("Active", false);
			}else{
				popOutTimer = popOutDelay;
			}
			return popOutDelay + popOutDuration;
		}
	}
}

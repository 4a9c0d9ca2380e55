/*
 * Moves one menu element by switching its Animator's "Active" bool, optionally after a delay, and
 * tells Menu how long the move lasts. Initialize reads clip lengths, PlayAnimation sets the bool
 * or starts a timer, and Update applies the delayed change.
 */
using UnityEngine;
public class MenuAnimation : MonoBehaviour
{
	public float moveInDelay = 0;
	public float moveOutDelay = 0;

	float moveInTimer = 0;
	float moveOutTimer = 0;
	float pushInDuration = 0;
	float pushOutDuration = 0;

	Animator myAnimator;

    public enum moveState{MoveIn, MoveOut};

	public void Initialize(){
		myAnimator = gameObject.GetComponent<Animator>();
		//set the animation length to all the clips whose name contains In or Out
		AnimationClip[] clips = myAnimator.runtimeAnimatorController.animationClips;
		// A clip whose name contains "Out" sets the out duration, otherwise one containing "In"
		// sets the in duration; the last match wins, plus 0.03 s of margin.
		foreach(AnimationClip clip in clips){
			if(clip.name.Contains("Out")){
				pushOutDuration = clip.length + 0.03f;
			}else if(clip.name.Contains("In")){
				pushInDuration = clip.length + 0.03f;
			}
		}
	}

	void OnEnable(){
		moveInTimer = 0;
		moveOutTimer = 0;
	}

	void Update(){
		// A pending move-in is handled before any pending move-out.
		if(moveInTimer > 0){
			moveInTimer -= Time.deltaTime;
			if(moveInTimer <= 0){
				myAnimator.SetBool("Active", true);
				moveInTimer = 0;
			}
		}else if(moveOutTimer > 0){
			moveOutTimer -= Time.deltaTime;
			if(moveOutTimer <= 0){
				myAnimator.SetBool("Active", false);
				moveOutTimer = 0;
			}
		}
	}

	public float PlayAnimation(moveState state){
		if(state == moveState.MoveIn){
			// A move-out still waiting on its delay would hide the menu after it has moved in.
			moveOutTimer = 0;
			if(moveInDelay == 0){
				myAnimator.SetBool("Active", true);
			}else{
				myAnimator.SetBool("Active", false);
				moveInTimer = moveInDelay;
			}
			// This is the delay plus the clip time: a 0.2 s delay and a 0.5 s clip return 0.73.
			return moveInDelay + pushInDuration;
		}else{
			if(moveOutDelay == 0){
				myAnimator.SetBool("Active", false);
			}else{
				moveOutTimer = moveOutDelay;
			}
			return moveOutDelay + pushOutDuration;
		}
	}
}

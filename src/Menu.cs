/*
 * Base menu that plays its child MenuAnimations and tells UIManager when a push in or out
 * finishes. Initialize must run before any push. Setup clears the timers, PushIn or PushOut start
 * them from the longest child animation, and Tick counts them down each frame.
 */
using UnityEngine;
public class Menu : MonoBehaviour
{
	public string menuID;
	public bool isFullscreenMenu = true;

	private MenuAnimation[] menuAnimations;
	private float pushInTime = 0;
	private float pushOutTime = 0;
	private bool transitioning;

	public virtual void Initialize(){
		menuAnimations = GetComponentsInChildren<MenuAnimation>();
		for(int i = 0; i < menuAnimations.Length; i++){
			menuAnimations[i].Initialize();
		}
	}
	
	/// <summary>
	/// PushIn and PushOut only raise their timers, so these resets keep a push from inheriting an
	/// older, longer time.
	/// </summary>
	public virtual void Setup() {
		pushInTime = 0;
		pushOutTime = 0;
	}
	
	public virtual void Tick(){
		if(pushInTime > 0){
			pushInTime -= Time.deltaTime;
			if(pushInTime <= 0){
				UIManager.Instance.MenuHasMovedIn(this);
				transitioning = false;
				pushInTime = 0;
			}
		}else if(pushOutTime > 0){
			pushOutTime -= Time.deltaTime;
			if(pushOutTime <= 0){
				UIManager.Instance.MenuHasMovedOut(this);
				transitioning = false;
				pushOutTime = 0;
			}
		}
	}

	public virtual void LateTick(){
	}

	public void PushIn(){
		transitioning = true;
		for(int i = 0; i < menuAnimations.Length; i++){
			float time = menuAnimations[i].PlayAnimation(MenuAnimation.moveState.MoveIn);
			if(time > pushInTime){
				pushInTime = time;
			}
		}
		// The menu counts as moved in at half its longest animation: returns of 0.73 and 0.5 give
		// 0.365 seconds.
		pushInTime *= 0.5f;
		// With no child animations, or only zero-length ones, the menu is reported moved in at
		// once.
		if(pushInTime == 0){
			UIManager.Instance.MenuHasMovedIn(this);
			transitioning = false;
		}
	}

	public void PushOut(){
		transitioning = true;
		for(int i = 0; i < menuAnimations.Length; i++){
			float time = menuAnimations[i].PlayAnimation(MenuAnimation.moveState.MoveOut);
			if(time > pushOutTime){
				pushOutTime = time;
			}
		}
		if(pushOutTime == 0){
			UIManager.Instance.MenuHasMovedOut(this);
			transitioning = false;
		}
	}

	public bool isInTransition(){
		return transitioning;
	}
}

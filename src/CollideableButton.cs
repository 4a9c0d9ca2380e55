using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A Button whose raycast filter accepts every location.
/// </summary>
public class CollideableButton : Button, ICanvasRaycastFilter {

	Button button = null;

	protected override void Awake() {
		base.Awake();
	}

	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) {
		return true;
	}
}

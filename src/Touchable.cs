using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Overrides Awake only to call Text's own Awake.
/// </summary>
public class Touchable : Text {
	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();
	}
	
}

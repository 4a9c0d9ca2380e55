/*
 * Makes sprite follow targetSprite's alpha each late update, scaled by sprite's alpha at Awake,
 * and clears it on enable; starting alpha 0.5 with target 0.8 gives 0.4.
 */
using UnityEngine;
using UnityEngine.UI;

public class CopySpriteAlpha : MonoBehaviour {
	public Image targetSprite;
	public Image sprite;
	float scaleFactor;

	void Awake() {
		scaleFactor = sprite.color.a;
	}

	void OnEnable() {
		if (sprite) {
			Color spriteColor = sprite.color;
			spriteColor.a = 0.0f;
			sprite.color = spriteColor;
		}
	}
	void LateUpdate() { 
		Color spriteColor = sprite.color;
		spriteColor.a = targetSprite.color.a * scaleFactor;
		sprite.color = spriteColor;
	}
	[ContextMenu("CacheImage")]
	public void CacheImage() {
		sprite = GetComponent<Image>();
	}
}

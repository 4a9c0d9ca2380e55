/*
 * Shades the platform under the player. Each visible frame, Platform calls Tick, which centres a
 * one-unit band on the player's x, clamped to the platform's extent, and fades it in as the player
 * comes within 1 unit above. OnEnable starts it transparent.
 */
using UnityEngine;

public class PlatformShadow : MonoBehaviour 
{
    public SpriteRenderer middle;
    public SpriteRenderer left;
    public SpriteRenderer right;
    public Transform rightAnchor;
    public Transform leftAnchor;

    private Transform thisTransform;
    private Transform middleTransform;
    private Transform leftTransform;
    private Transform rightTransform;
    private Transform playerTransform;
    /// <summary>
    /// Prevents rewriting a transparent colour every frame while the player is out of range.
    /// </summary>
    private bool fadedOut;

    void Awake ()
    {
        playerTransform = GameManager.Instance.renderInfo.player.transform;
        thisTransform = transform;
        middleTransform = middle.transform;
        rightTransform = right.transform;
        leftTransform = left.transform;
    }

	void OnEnable ()
    {
        Color fade = Color.white;
        fade.a = 0;

        middle.color = fade;
        left.color = fade;
        right.color = fade;
        fadedOut = true;
    }

    public void Tick (Vector3 platformPos, float platformLength)
    {
        if (playerTransform)
        {
            Vector3 thisPos = thisTransform.position;
            Vector3 playerPos = playerTransform.position;

            // Distance in 2D from the shadow to the player. The band follows the player within 1.5
            // units, but the colour only changes within 1 unit.
            float distance = Vector2.Distance(thisPos, playerPos);
            bool playerIsCloseEnoughToBeInView = distance < 1.5f;

            if (playerIsCloseEnoughToBeInView)
            {
                fadedOut = false;

                float playerRightMaxClamped = playerPos.x + 0.5f;
                float playerLeftMaxClamped = playerPos.x - 0.5f;

                // For example, a platform at x 0 with length 2 and the player at 0.8 give a band
                // from 0.3 to 1. It is centred at 0.65 with a middle scale of 0.7 × 1.7 = 1.19.
                playerRightMaxClamped = Mathf.Clamp(playerRightMaxClamped, platformPos.x - platformLength * 0.5f, platformPos.x + platformLength * 0.5f);
                playerLeftMaxClamped = Mathf.Clamp(playerLeftMaxClamped, platformPos.x - platformLength * 0.5f, platformPos.x + platformLength * 0.5f);

                thisTransform.position = new Vector3((playerRightMaxClamped + playerLeftMaxClamped) * 0.5f, thisPos.y, 0);
                middleTransform.localScale = new Vector3((playerRightMaxClamped - playerLeftMaxClamped) * 1.7f, 1, 1);

                leftTransform.position = leftAnchor.position;
                rightTransform.position = rightAnchor.position;

                // Fades in only when the player is above the shadow. For example, distance 0.7
                // gives alpha 0.5, and 0.4 or closer gives full opacity. Outside this case, the
                // last colour is kept.
                if (distance < 1 && playerPos.y > thisPos.y)
                {
                    float fadeAlpha = Mathf.InverseLerp(1, 0.4f, distance);

                    float opacity = Mathf.Lerp(0, 1, fadeAlpha);
                    Color shadowColor = Color.white;
                    shadowColor.a = opacity;

                    middle.color = shadowColor;
                    left.color = shadowColor;
                    right.color = shadowColor;
                }
            }
            else
            {
                if (fadedOut == false)
                {
                    Color fade = Color.white;
                    fade.a = 0;

                    middle.color = fade;
                    left.color = fade;
                    right.color = fade;
                    fadedOut = true;
                }
            }
        }
    }
}

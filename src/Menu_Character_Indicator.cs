using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dot under the character carousel, in the character's colour with a mark for its state.
/// </summary>
public class Menu_Character_Indicator : MonoBehaviour
{
    public enum CharacterState
    {
        unlocked,
        random,
        coinDoubler,
        secret,
        locked
    }

    public Image image;
    // One per CharacterState, in its order
    public Sprite[] stateSprites;
    public Animator animator;

    public void Setup(Color color, CharacterState state)
    {
        image.color = color;
        image.sprite = stateSprites[(int)state];
    }

    // Select and Deselect run every frame, so they only set the state
    public void Select()
    {
        animator.SetBool("Active", true);
    }

    public void Deselect()
    {
        animator.SetBool("Active", false);
    }
}

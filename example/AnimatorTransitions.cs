using UnityEngine;

/// <summary>
/// The one transition of the scene's animator controllers that the code reads back: setting the
/// Active parameter moves the animator to its In state, clearing it to its Out state.
/// </summary>
public class AnimatorTransitions : MonoBehaviour
{
    private Animator animator;
    private bool active;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        bool value = animator.GetBool("Active");
        if (value != active)
        {
            animator.Play(value ? "In" : "Out", 0, 0);
            active = value;
        }
    }
}

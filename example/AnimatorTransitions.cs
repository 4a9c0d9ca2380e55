using UnityEngine;

/// <summary>
/// The transitions of the scene's animator controllers that the code reads back: setting the
/// parameter (Active) moves the animator to its on state (In), clearing it to its off state (Out).
/// Where the game leaves a clip to end by itself, the clip's closing animation event is raised
/// once the clip has played its length. Disabling resets the parameter, as Unity resets an animator.
/// </summary>
public class AnimatorTransitions : MonoBehaviour
{
    public string parameter = "Active";
    public string onState = "In";
    public string offState = "Out";
    // The state whose clip ends with an animation event, and the function that event calls.
    public string eventState;
    public string eventFunction;

    private Animator animator;
    private bool active;
    private bool eventPending;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void OnDisable()
    {
        animator.SetBool(parameter, false);
        active = false;
        eventPending = false;
    }

    void Update()
    {
        bool value = animator.GetBool(parameter);
        if (value != active)
        {
            string state = value ? onState : offState;
            animator.Play(state, 0, 0);
            active = value;
            eventPending = state == eventState;
        }
        else if (eventPending && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
        {
            eventPending = false;
            gameObject.SendMessage(eventFunction);
        }
    }
}

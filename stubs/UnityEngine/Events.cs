// Stand-in for Unity's Events: UnityEvent takes the listeners added in code; no input invokes them.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        public void AddListener(UnityAction call) { }
    }
}

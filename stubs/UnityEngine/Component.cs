// Stand-in for Unity's Component and Behaviour: the link to the GameObject, component look-ups, enabled.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        public override string name
        {
            get { return (object)owner != null ? owner.name : base.name; }
            set { if ((object)owner != null) owner.name = value; else base.name = value; }
        }

        /// <summary>
        /// Any string is taken as a tag here; Unity rejects a tag that is not defined in its tag
        /// manager.
        /// </summary>
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public bool CompareTag(string tag) { return owner.tag == tag; }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (this is MonoBehaviour && (object)owner != null) Engine.Refresh((MonoBehaviour)this);
            }
        }
    }
}

/*
 * Base class for the objects LogicSystem drives: empty virtual hooks for one-time setup and for
 * the fixed, per-frame and late-frame updates, which subclasses override only as needed.
 */
using UnityEngine;

public class Manager : MonoBehaviour {

    public virtual void Initialize()
    {

    }

    public virtual void Startup()
    {

    }

    public virtual void FixedTick()
    {

    }


    public virtual void Tick()
    {

    }

    public virtual void LateTick()
    {

    }
}

/*
 * Forwards Unity's lifecycle and update callbacks to the managers in managerOrder, always in array
 * order. Every manager's Initialize runs in Awake, before any Startup runs in Start, so each
 * manager's static Instance is set before another manager uses it. Managers get no Unity callbacks
 * of their own, and array order is the order in which they tick each frame.
 */
using UnityEngine;

public class LogicSystem : MonoBehaviour
{
    public Manager[] managerOrder;

    void Awake()
    {
        for (int i = 0; i < managerOrder.Length; i++)
        {
            managerOrder[i].Initialize();
        }
    }

    void Start()
    {
        for (int i = 0; i < managerOrder.Length; i++)
        {
            managerOrder[i].Startup();
        }
        // A single collection after every Startup clears the garbage left by setup.
        System.GC.Collect();

    }

    void FixedUpdate()
    {
        for (int i = 0; i < managerOrder.Length; i++)
        {
            managerOrder[i].FixedTick();
        }

    }

    void Update()
    {
        for (int i = 0; i < managerOrder.Length; i++)
        {
            managerOrder[i].Tick();
        }

    }

    void LateUpdate()
    {
        for (int i = 0; i < managerOrder.Length; i++)
        {
            managerOrder[i].LateTick();
        }
    }
}

// Stand-in for the Messenger event bus script: listeners are kept per event name and a broadcast calls
// them in the order they were added; a broadcast with no listener does nothing.
using System;
using System.Collections.Generic;

public delegate void Callback<T>(T arg1);

public static class Messenger
{
    static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener<T>(string eventType, Callback<T> handler)
    {
        Delegate listeners;
        eventTable.TryGetValue(eventType, out listeners);
        eventTable[eventType] = Delegate.Combine(listeners, handler);
    }

    public static void Broadcast<T>(string eventType, T arg1)
    {
        Delegate listeners;
        if (eventTable.TryGetValue(eventType, out listeners))
        {
            Callback<T> callback = listeners as Callback<T>;
            if (callback != null)
            {
                callback(arg1);
            }
        }
    }

    // Drops every listener; the host calls it when it builds the scene again (listeners belong to the
    // objects of the scene that was torn down).
    public static void Cleanup()
    {
        eventTable.Clear();
    }
}

/*
 * Passes named messages between scripts that do not hold references to each other. AddListener
 * registers a handler under a message name; Broadcast calls every handler registered under that
 * name with the same argument types. Cleanup drops all handlers, which MessengerHelper does on each
 * scene load so that no handler of a destroyed object is called. The Callback delegates are in
 * TALLELOR.Data.cs.
 */
using System;
using System.Collections.Generic;

public static class Messenger
{
    private static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener(string eventType, Callback handler)
    {
        eventTable.TryGetValue(eventType, out Delegate d);
        eventTable[eventType] = (Callback)d + handler;
    }

    public static void AddListener<T>(string eventType, Callback<T> handler)
    {
        eventTable.TryGetValue(eventType, out Delegate d);
        eventTable[eventType] = (Callback<T>)d + handler;
    }

    public static void Broadcast(string eventType)
    {
        if (eventTable.TryGetValue(eventType, out Delegate d))
        {
            ((Callback)d)();
        }
    }

    public static void Broadcast<T>(string eventType, T arg1)
    {
        if (eventTable.TryGetValue(eventType, out Delegate d))
        {
            ((Callback<T>)d)(arg1);
        }
    }

    public static void Cleanup()
    {
        eventTable.Clear();
    }
}

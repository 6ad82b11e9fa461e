// Stand-in for the global event bus (Messenger) the game broadcasts through: typed listeners with
// 0 to 5 arguments. A broadcast with no listener and the removal of an absent listener do nothing.
// Listeners stay across scene loads (the game's persistent managers add theirs once, e.g.
// GameManager's for the end of a mission's spawns, and a mission scene is loaded non-additively);
// marking an event permanent changes nothing here.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
public delegate void Callback<T, U, V, X>(T arg1, U arg2, V arg3, X arg4);
public delegate void Callback<T, U, V, X, Y>(T arg1, U arg2, V arg3, X arg4, Y arg5);

public static class Messenger
{
    private static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();
    // Every listener stays already: nothing to mark.
    public static void MarkAsPermanent(string eventType) { }

    private static void Add(string eventType, Delegate handler)
    {
        eventTable.TryGetValue(eventType, out Delegate existing);
        // A mismatched signature throws InvalidOperationException here, not the messenger's own
        // ListenerException, so a catch written for that type will not see it.
        if (existing != null && existing.GetType() != handler.GetType())
            throw new InvalidOperationException("Listener for " + eventType + " has signature " + handler.GetType().Name + ", listeners already there have " + existing.GetType().Name);
        eventTable[eventType] = Delegate.Combine(existing, handler);
    }

    private static void Remove(string eventType, Delegate handler)
    {
        // A handler whose signature differs from the event's listeners is silently left in place
        // here, where the messenger throws on the mismatch.
        if (!eventTable.TryGetValue(eventType, out Delegate existing) || existing == null || existing.GetType() != handler.GetType()) return;
        Delegate left = Delegate.Remove(existing, handler);
        if (left == null) eventTable.Remove(eventType);
        else eventTable[eventType] = left;
    }

    private static T Get<T>(string eventType) where T : Delegate
    {
        if (!eventTable.TryGetValue(eventType, out Delegate d) || d == null) return null;
        // Broadcasting with the wrong argument types likewise throws InvalidOperationException
        // rather than the messenger's BroadcastException.
        if (!(d is T typed))
            throw new InvalidOperationException("Broadcast of " + eventType + " as " + typeof(T).Name + " to listeners of " + d.GetType().Name);
        return typed;
    }

    public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
    public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
    public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { Add(eventType, handler); }
    public static void AddListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Add(eventType, handler); }
    public static void AddListener<T, U, V, X>(string eventType, Callback<T, U, V, X> handler) { Add(eventType, handler); }
    public static void AddListener<T, U, V, X, Y>(string eventType, Callback<T, U, V, X, Y> handler) { Add(eventType, handler); }

    public static void RemoveListener(string eventType, Callback handler) { Remove(eventType, handler); }
    public static void RemoveListener<T>(string eventType, Callback<T> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U, V, X>(string eventType, Callback<T, U, V, X> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U, V, X, Y>(string eventType, Callback<T, U, V, X, Y> handler) { Remove(eventType, handler); }

    public static void Broadcast(string eventType) { Get<Callback>(eventType)?.Invoke(); }
    public static void Broadcast<T>(string eventType, T arg1) { Get<Callback<T>>(eventType)?.Invoke(arg1); }
    public static void Broadcast<T, U>(string eventType, T arg1, U arg2) { Get<Callback<T, U>>(eventType)?.Invoke(arg1, arg2); }
    public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3) { Get<Callback<T, U, V>>(eventType)?.Invoke(arg1, arg2, arg3); }
    public static void Broadcast<T, U, V, X>(string eventType, T arg1, U arg2, V arg3, X arg4) { Get<Callback<T, U, V, X>>(eventType)?.Invoke(arg1, arg2, arg3, arg4); }
    public static void Broadcast<T, U, V, X, Y>(string eventType, T arg1, U arg2, V arg3, X arg4, Y arg5) { Get<Callback<T, U, V, X, Y>>(eventType)?.Invoke(arg1, arg2, arg3, arg4, arg5); }
}


/*
 * Extension methods that let any MonoBehaviour start a coroutine through
 * CoroutineWrapper<T>.Start, from a plain IEnumerator or a MonitorCoroutine<T>, and get the
 * wrapper back.
 */
using System.Collections;
using UnityEngine;

using Cynora.Coroutines;

public static class MonoBehaviourCoroutineExtensions
{
    public static CoroutineWrapper<T> WrapCoroutine<T>(this MonoBehaviour behaviour, IEnumerator coroutine)
    {
        return CoroutineWrapper<T>.Start(behaviour, coroutine);
    }

    public static CoroutineWrapper<T> WrapCoroutine<T>(this MonoBehaviour behaviour, MonitorCoroutine<T> coroutine)
    {
        return CoroutineWrapper<T>.Start(behaviour, coroutine);
    }
}

// Stand-in for the Unity Sample Assets' CrossPlatformInput: a button is down while it is in Held,
// the stand-in's input that a test or the host feeds. Empty when the engine starts afresh.
using System.Collections.Generic;
using UnityEngine;

public static class CrossPlatformInput
{
    public static readonly HashSet<string> Held = new HashSet<string>();

    static CrossPlatformInput()
    {
        EngineHost.Started += Held.Clear;
    }

    public static bool GetButton(string name) { return Held.Contains(name); }
}

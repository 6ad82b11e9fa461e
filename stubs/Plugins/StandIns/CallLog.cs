// The SDK stand-ins' own record of what they are asked (not an SDK type): each call is kept in
// Calls and printed; the record starts afresh with the engine.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIns
{
    public sealed class CallLog
    {
        private readonly string sdk;

        public readonly List<string> Calls = new List<string>();

        public CallLog(string sdk)
        {
            this.sdk = sdk;
            EngineHost.Started += Calls.Clear;
        }

        public void Record(string call)
        {
            Calls.Add(call);
            Console.Out.WriteLine("[" + sdk + " stand-in] " + call);
        }
    }
}

// The ad stand-ins' store of loaded ads (not an SDK type): an ad is loaded as soon as it is asked
// for and stays available until it is shown; showing it puts it on the AdScreen. Empty again when
// the engine starts afresh. NoFill (only a test sets it) makes every network report no ad.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIns
{
    public sealed class AdCache
    {
        private readonly CallLog log;
        private readonly HashSet<string> loaded = new HashSet<string>();

        public static bool NoFill;

        public AdCache(CallLog log)
        {
            this.log = log;
            EngineHost.Started += () => { loaded.Clear(); Showing = false; NoFill = false; };
        }

        public bool Showing { get; private set; }

        public void Load(string call, string id)
        {
            log.Record(call + " " + id + (NoFill ? ": no fill" : ""));
            loaded.Add(id);
        }

        public bool Has(string id) { return !NoFill && loaded.Contains(id); }

        // completed runs when the ad leaves the screen; nothing is shown when nothing is loaded.
        public void Show(string call, string id, Action completed = null)
        {
            bool had = Has(id) && loaded.Remove(id);
            log.Record(call + " " + id + (had ? "" : ": nothing loaded, nothing shown"));
            if (!had) return;
            Showing = true;
            AdScreen.Show(() =>
            {
                Showing = false;
                if (completed != null) completed();
            });
        }
    }
}

/*
 * Base for spawners that run on per-tick Update callbacks for one quest. Start fetches the
 * persistent Ticker and registers with it; Stop unregisters and drops the reference, so Stop must
 * follow a Start. Setup and Cleanup are left to subclasses.
 */
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
    public abstract class AbstractSpawner : ITickable
    {
        protected Mission quest;
        private Ticker ticker;

        public abstract void Setup();
        public abstract void Cleanup();
        public abstract void Update(TickerTime time);

        protected AbstractSpawner(Mission quest)
        {
            this.quest = quest;
        }

        public virtual void Start()
        {
            ticker = UnityPersistentSingleton<Ticker>.Instance;
            ticker.Register(this);
        }

        public virtual void Stop()
        {
            ticker.Unregister(this);
            ticker = null;
        }
    }
}

/*
 * Event data for target death broadcasts such as TargetKilled and RefugeeKilled, holding the death
 * reason and the attacking object.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class TargetDeathEventArgs : System.EventArgs
    {
        public TargetDeathEventArgs(TargetDeathReason deathReason, GameObject attacker)
        {
            this.DeathReason = deathReason;
            this.Attacker = attacker;
        }

        public TargetDeathReason DeathReason { get; protected set; }
        public GameObject Attacker { get; protected set; }
    }
}

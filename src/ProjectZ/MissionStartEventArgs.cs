/*
 * Payload for the "MissionStarted" message, carrying the mission and an online flag.
 */
using System;

namespace Cynora.ProjectZ
{
    public class MissionStartEventArgs : EventArgs
    {
        public MissionStartEventArgs(Mission mission, bool online)
        {
            Mission = mission;
            Online = online;
        }

        public Mission Mission { get; protected set; }

        public bool Online { get; protected set; }
    }
}

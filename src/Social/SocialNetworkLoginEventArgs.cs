/*
 * Event data naming the social network a login concerned, with an optional message that defaults
 * to null.
 */
using System;

namespace Cynora.Social
{
    public class SocialNetworkLoginEventArgs : EventArgs
    {
        public SocialNetworkLoginEventArgs(ISocialNetwork network, string message = null)
        {
            this.Network = network;
            this.Message = message;
        }

        public ISocialNetwork Network { get; protected set; }
        public string Message { get; protected set; }
    }
}

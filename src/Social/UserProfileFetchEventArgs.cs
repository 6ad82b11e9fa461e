/*
 * Event data for a profile fetch, carrying the network, the profile and an optional message that
 * defaults to null.
 */
using System;

namespace Cynora.Social
{
    public class UserProfileFetchEventArgs : EventArgs
    {
        public UserProfileFetchEventArgs(ISocialNetwork network, IUserProfile profile, string message = null)
        {
            this.Network = network;
            this.Profile = profile;
            this.Message = message;
        }

        public ISocialNetwork Network { get; protected set; }
        public IUserProfile Profile { get; protected set; }
        public string Message { get; protected set; }
    }
}

/*
 * Checks that UserProfile keeps the ids and names from social sign-ins and reads them back after a
 * restart on the same data folder. SignInAndFetch takes a network through Initialize, LogIn and
 * FetchUserProfile, then broadcasts SocialNetworkUserProfileFetchSucceeded with that network's
 * profile.
 */
using Cynora.ProjectZ;
using Cynora.Social;
using GooglePlayGames;
using Xunit;

namespace ProjectZ.Tests
{
    public class UserProfileTests
    {
        private static void SignInAndFetch(ISocialNetwork network)
        {
            network.Initialize(() => { });
            network.LogIn(string.Empty, result => { });
            network.FetchUserProfile(result => Messenger.Broadcast("SocialNetworkUserProfileFetchSucceeded", new UserProfileFetchEventArgs(network, network.UserProfile)));
        }

        [Fact]
        public void EachSignedInProfileIsSavedAndTheFirstIdStaysTheUserId()
        {
            string data = Game.NewDataFolder();
            Game.Restart(data);
            Assert.False(UserProfile.Instance.UserIdAvailable);
            // Both flags are set so that LogIn succeeds on each network.
            FB.AcceptLogin = PlayGamesPlatform.AcceptSignIn = true;

            // Google signs in first, so its id is expected as UserId even after the Facebook
            // sign-in that follows.
            SignInAndFetch(new GPlusSocialNetwork());
            SignInAndFetch(new FacebookSocialNetwork());

            Game.Restart(data);
            UserProfile profile = UserProfile.Instance;
            Assert.Equal(new[] { "g100000000000000000001", "g100000000000000000001", "Stand-in Player", "100000000000001" },
                new[] { profile.UserId, profile.GPId, profile.GPName, profile.FBId });
            // No Game Center sign-in took place, so that id stays unavailable.
            Assert.False(profile.GCIdAvailable);
        }
    }
}

/*
 * Drives the Facebook and Google Play Games social network wrappers directly, switching each
 * library's login or sign-in answer per test, and checks the results handed to callbacks, the
 * logged-in state and the filled profile objects. Most tests get their network from Initialized,
 * which restarts the game on a fresh data folder first. Every callback appends to one shared
 * results list, so results[0] and results[1] are the login and profile-fetch answers in the order
 * the calls were made.
 */
using System.Collections.Generic;
using Cynora.Social;
using GooglePlayGames;
using Xunit;

namespace ProjectZ.Tests
{
    public class SocialNetworkTests
    {
        /// <summary>
        /// Every callback in a test appends here, so a result's index is its place in call order;
        /// xUnit builds a new class instance per test, so the list starts empty each time.
        /// </summary>
        private readonly List<ISocialResult> results = new List<ISocialResult>();

        /// <summary>
        /// Restarts the game on a fresh data folder, builds the network with its parameterless
        /// constructor and initializes it; the flag is checked right after Initialize returns, so
        /// the initialize callback has to run synchronously.
        /// </summary>
        private T Initialized<T>() where T : ISocialNetwork, new()
        {
            Game.Restart(Game.NewDataFolder());
            var network = new T();
            bool initialized = false;
            network.Initialize(() => initialized = true);
            Assert.True(initialized && network.Initialized);
            return network;
        }

        [Fact]
        public void AnAcceptedFacebookLoginLogsInAndTheProfileFetchFillsTheFBUserProfile()
        {
            var network = Initialized<FacebookSocialNetwork>();
            // Set before LogIn, so this login is answered as accepted.
            FB.AcceptLogin = true;

            network.LogIn("user_birthday,email", results.Add);
            Assert.True(results[0].Success && network.LoggedIn);
            // The requested permissions reach FB.Login with public_profile appended, as the
            // recorded call shows.
            Assert.Contains("FB.Login user_birthday,email,public_profile: accepted", FB.Log.Calls);

            network.FetchUserProfile(results.Add);
            Assert.True(results[1].Success);
            // The cast to the Facebook profile type throws if the fetch left another type in
            // UserProfile.
            var profile = (FBUserProfile)network.UserProfile;
            Assert.Equal(new[] { "100000000000001", "Stand-in Player", "player@example.com", "female", "21+" },
                new[] { profile.UserId, profile.Name, profile.Email, profile.Gender, profile.AgeRange });
            Assert.True(profile.Age >= 35);
        }

        [Fact]
        public void AnAcceptedGPlusSignInLogsInAndTheProfileFetchFillsTheGPlusUserProfile()
        {
            var network = Initialized<GPlusSocialNetwork>();
            PlayGamesPlatform.AcceptSignIn = true;

            // The Google sign-in is given an empty scope string.
            network.LogIn(string.Empty, results.Add);
            Assert.True(results[0].Success && network.LoggedIn);

            network.FetchUserProfile(results.Add);
            Assert.True(results[1].Success);
            var profile = (GPlusUserProfile)network.UserProfile;
            Assert.Equal(new[] { "g100000000000000000001", "Stand-in Player", "" }, new[] { profile.UserId, profile.Name, profile.Email });
        }

        [Fact]
        public void ByDefaultTheUserCancelsAndEachLoginFailureReachesTheCaller()
        {
            // No library switch is set here, so both logins get the libraries' default answer,
            // which the test expects to fail.
            var facebook = Initialized<FacebookSocialNetwork>();
            facebook.LogIn("email", results.Add);
            var gplus = new GPlusSocialNetwork();
            // Initialize gets null instead of a callback; the later LogIn must still report its
            // failure.
            gplus.Initialize(null);
            gplus.LogIn(string.Empty, results.Add);

            // Exactly two answers, one per login, with none repeated.
            Assert.Equal(2, results.Count);
            Assert.All(results, result => Assert.False(result.Success));
            Assert.False(facebook.LoggedIn || gplus.LoggedIn);
        }

        [Fact]
        public void AFacebookProfileFetchThatKeepsFailingIsTriedThreeTimesThenReportsTheErrorAndKeepsNoProfile()
        {
            // No login happens, so every profile request fails.
            var network = Initialized<FacebookSocialNetwork>();

            network.FetchUserProfile(results.Add);

            // Three FB.API calls in the log show the fetch was retried twice after the first
            // failure, and the callback then got a single failed result.
            Assert.Equal(3, FB.Log.Calls.FindAll(call => call.StartsWith("FB.API")).Count);
            Assert.False(results[0].Success);
            Assert.Equal("no user is logged in", results[0].Error);
            Assert.Null(network.UserProfile);
        }

        [Fact]
        public void AFacebookLoginBeforeInitializeNeverCallsBack()
        {
            // The network below is never passed through Initialize.
            Game.Restart(Game.NewDataFolder());
            FB.AcceptLogin = true;

            new FacebookSocialNetwork().LogIn("email", results.Add);

            // Nothing reaches the callback and FB.Login is never called, even with logins set to
            // be accepted.
            Assert.Empty(results);
            Assert.DoesNotContain(FB.Log.Calls, call => call.StartsWith("FB.Login"));
        }
    }
}

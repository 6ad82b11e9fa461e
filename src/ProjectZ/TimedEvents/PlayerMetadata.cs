/*
 * Describes a player for timed events. It is built either from the local profile singletons or
 * from a session's questData.metadata block. Social ids and names go into one string dictionary,
 * whose gpName and gpId entries decide the display name and whether an image is fetched.
 * Construction sets a shared default image and starts a coroutine that reads the signed-in GPlus
 * profile for the local user, or queries the people endpoint for anyone else. The downloaded
 * texture is cut to a circle and announced through ImageFetched.
 */
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.Social;
using Cynora.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cynora.ProjectZ.TimedEvents {
    public class PlayerMetadata {
        private string playerName;
        private Texture2D image;

        /// <summary>
        /// Raised with the masked texture only after a download succeeds.
        /// </summary>
        public event Action<Texture2D> ImageFetched;

        public PlayerMetadata(string userId, string playerName, int level, string countryCode, Dictionary<string, string> socialData) {
            UserId = userId;
            this.playerName = playerName;
            Level = level;
            CountryCode = countryCode;
            // This argument replaces the empty dictionary from the field initializer; a null here
            // makes the later ContainsKey lookups throw.
            this.socialData = socialData;

            FetchImage();
        }

        private Dictionary<string, string> socialData = new Dictionary<string, string>();

        /// <summary>
        /// Get's the level of the player.
        /// </summary>
        /// <value>The level of the player.</value>
        public int Level { get; private set; }

        /// <summary>
        /// Gets the user identifier.
        /// </summary>
        /// <value>The user identifier.</value>
        public string UserId { get; private set; }

        /// <summary>
        /// Returns the name of the player
        /// </summary>
        /// <value>The name of the player.</value>
        public string DisplayName {
            get {
                // Every platform takes the gpName lookup. The name passed to the constructor is
                // used only when that key is absent.
                return GetDisplayNameForAndroid();
            }
        }

        /// <summary>
        /// Returns the display image for the player.
        /// </summary>
        /// <value>The display image.</value>
        public Texture2D DisplayImage {
            get {
                return image;
            }
        }

        /// <summary>
        /// Gets the country code.
        /// </summary>
        /// <value>The country code.</value>
        public string CountryCode { get; private set; }

        /// <summary>
        /// Fetches the display image for the user using the user id.
        /// </summary>
        public void FetchImage() {
            // The default is applied only when no image is set, so a repeat call keeps an earlier
            // download until a new one arrives.
            if (image == null) {
                image = DefaultImage;
            }

            FetchImageForAndroid();
        }

        private string GetDisplayNameForIOS() {
            return string.Empty;
        }

        private string GetDisplayNameForAndroid() {
            if (socialData.ContainsKey("gpName")) {
                return socialData["gpName"];
            }

            return playerName;
        }

        private void FetchImageForIOS() {
        }

        /// <summary>
        /// Sent as the key query parameter of the remote profile lookup.
        /// </summary>
        private const string GC_KEY = "YOUR_GOOGLE_API_KEY";

        private void SetDisplayImage(Texture2D image) {
            // A null texture leaves the current image and raises no event.
            if (image != null) {
                Debug.Log("Setting image");
                // The stored and announced image is the masked copy, not the downloaded texture.
                this.image = TrimImage(image);

                DelegateUtils.SafeInvokeHandlers(ImageFetched, this.image);
            } else {
                Debug.Log("Setting null image");
            }
        }

        private void FetchImageForAndroid() {
            // Without a gpId no download starts and the default image remains.
            if (socialData.ContainsKey("gpId")) {
                Debug.Log("Fetching image for " + socialData["gpId"]);
                UnityPersistentSingleton<CoroutineScheduler>.Instance.StartCoroutine(FetchGPlusImage(socialData["gpId"]));
            } else {
                Debug.Log("No gpid");
            }
        }

        private IEnumerator FetchGPlusImage(string gpId) {
            Debug.Log("FetchGPlusImage");
            // Yielding one frame first means no handler can run during the constructor, so
            // subscribing right after construction is in time.
            yield return null;

            // The local user's image comes from the signed-in GPlus session; any other user is
            // looked up by gpId.
            if (UserId == UnityPersistentSingleton<UserProfile>.Instance.UserId) {
                ISocialNetwork network = UnityPersistentSingleton<SocialManager>.Instance.GetSocialNetwork(SocialNetworkType.GPlus);

                // Each early exit leaves the default image in place.
                if (!network.LoggedIn) {
                    Debug.Log("Not logged in");
                    yield break;
                }

                GPlusUserProfile gProfile = (GPlusUserProfile)network.UserProfile;

                if (gProfile == null) {
                    Debug.Log("Profile not loaded");
                    yield break;
                }

                string imageURL = gProfile.DisplayImageUrl;

                if (imageURL != null) {
                    Debug.Log(imageURL);
                    FetchImageFromURL(imageURL, SetDisplayImage);
                } else {
                    Debug.Log("No URL for user image");
                }
            } else {
                // Asks only for the image field of the profile with this gpId.
                string url = string.Format("{0}/{1}?fields=image&key={2}", "https://www.googleapis.com/plus/v1/people", gpId, GC_KEY);

                using (WWW www = new WWW(url)) {
                    yield return www;

                    // Failed requests and responses without an image field end silently and keep
                    // the default image.
                    if (string.IsNullOrEmpty(www.error)) {
                        Hashtable response = MiniJSON.jsonDecode(www.text) as Hashtable;

                        if (response.ContainsKey("image")) {
                            string imageURL = (response["image"] as Hashtable)["url"] as string;

                            // The scheme is downgraded and any query string is dropped before a
                            // fixed size is added. A URL ending in ?sz=50 ends in ?sz=256 instead.
                            imageURL = imageURL.Replace("https://", "http://");

                            int queryIndex = imageURL.IndexOf("?");
                            if (queryIndex >= 0) {
                                imageURL = imageURL.Substring(0, queryIndex);
                            }

                            imageURL += "?sz=256";

                            FetchImageFromURL(imageURL, SetDisplayImage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses only the first profile of a non-empty array.
        /// </summary>
        private void HandleGPlusUserFetched(UnityEngine.SocialPlatforms.IUserProfile[] profiles) {
            if (profiles.Length > 0) {
                SetDisplayImage(profiles[0].image);
            }
        }

        /// <summary>
        /// Built once on the first read of CurrentPlayer and then reused, so later changes to the
        /// profile or level are not reflected.
        /// </summary>
        private static PlayerMetadata _currentPlayer;

        /// <summary>
        /// Returns the current player's metadata.
        /// </summary>
        /// <value>The current player.</value>
        public static PlayerMetadata CurrentPlayer {
            get {
                if (_currentPlayer == null) {
                    _currentPlayer = new PlayerMetadata(
                        UnityPersistentSingleton<UserProfile>.Instance.UserId,
                        UnityPersistentSingleton<UserProfile>.Instance.Name,
                        UnityPersistentSingleton<LevelManager>.Instance.CurrentLevel,
                        UnityPersistentSingleton<UserProfile>.Instance.CountryCode,
                        GetCurrentPlayerSocialData()
                        );
                }

                return _currentPlayer;
            }
        }

        /// <summary>
        /// Creates the instance of this object from a game session json.
        /// </summary>
        /// <returns>The instance created from the session.</returns>
        public static PlayerMetadata CreateFromSession(Hashtable sessionJSON) {
            // Each getter walks questData and then metadata; a session missing either level throws
            // a NullReferenceException.
            return new PlayerMetadata(
                        GetUserId(sessionJSON),
                        GetPlayerName(sessionJSON),
                        GetLevel(sessionJSON),
                        GetCountryCode(sessionJSON),
                        GetSocialData(sessionJSON));
        }

        private static Dictionary<string, string> GetCurrentPlayerSocialData() {
            UserProfile profile = UnityPersistentSingleton<UserProfile>.Instance;
            Dictionary<string, string> data = new Dictionary<string, string>();

            // Each available network adds its id and name as a pair.
            if (profile.FBIdAvailable) {
                data.Add("fbId", profile.FBId);
                data.Add("fbName", profile.FBName);
            }

            if (profile.GCIdAvailable) {
                data.Add("gcId", profile.GCId);
                data.Add("gcName", profile.GCName);
            }

            if (profile.GPIdAvailable) {
                data.Add("gpId", profile.GPId);
                data.Add("gpName", profile.GPName);
            }

            return data;
        }

        private static Dictionary<string, string> GetSocialData(Hashtable sessionJSON) {
            Dictionary<string, string> data = new Dictionary<string, string>();

            Hashtable metadata = (sessionJSON["questData"] as Hashtable)["metadata"] as Hashtable;

            // Only the id key is tested, so a missing name is stored as null, and a null gpName is
            // then returned as the display name.
            if (metadata.ContainsKey("fbId")) {
                data.Add("fbId", metadata["fbId"] as string);
                data.Add("fbName", metadata["fbName"] as string);
            }

            if (metadata.ContainsKey("gcId")) {
                data.Add("gcId", metadata["gcId"] as string);
                data.Add("gcName", metadata["gcName"] as string);
            }

            if (metadata.ContainsKey("gpId")) {
                data.Add("gpId", metadata["gpId"] as string);
                data.Add("gpName", metadata["gpName"] as string);
            }

            return data;
        }

        private static string GetUserId(Hashtable sessionJSON) {
            return ((sessionJSON["questData"] as Hashtable)["metadata"] as Hashtable)["userId"] as string;
        }

        private static string GetPlayerName(Hashtable sessionJSON) {
            return ((sessionJSON["questData"] as Hashtable)["metadata"] as Hashtable)["playerName"] as string;
        }

        private static int GetLevel(Hashtable sessionJSON) {
            // Convert.ToInt32 accepts whatever numeric type the decoder produced, and a missing
            // level becomes 0.
            return Convert.ToInt32(((sessionJSON["questData"] as Hashtable)["metadata"] as Hashtable)["playerLevel"]);
        }

        private static string GetCountryCode(Hashtable sessionJSON) {
            return ((sessionJSON["questData"] as Hashtable)["metadata"] as Hashtable)["countryCode"] as string;
        }

        private static DownloadHelper helper;

        /// <summary>
        /// Creates one GameObject carrying the downloader on first use and reuses it. Unity's null
        /// check also treats a destroyed object as null, so a destroyed helper is recreated.
        /// </summary>
        private static DownloadHelper Helper {
            get {
                if (helper == null) {
                    GameObject obj = new GameObject("download-helper");
                    helper = obj.AddComponent<DownloadHelper>();
                }

                return helper;
            }
        }

        /// <summary>
        /// Hosts the download coroutine, because StartCoroutine needs a MonoBehaviour instance and
        /// the calling code is static.
        /// </summary>
        internal class DownloadHelper : MonoBehaviour {
            public void DownloadImage(string url, Action<Texture2D> callback) {
                StartCoroutine(_DownloadImage(url, callback));
            }

            private IEnumerator _DownloadImage(string url, Action<Texture2D> callback) {
                yield return null;
                Debug.Log("Fetching " + url);
                using (WWW www = new WWW(url)) {
                    yield return www;
                    // The callback runs only on success; a failed download calls nothing.
                    if (string.IsNullOrEmpty(www.error)) {
                        callback(www.texture);
                    }
                }
            }
        }

        private static void FetchImageFromURL(string url, Action<Texture2D> callback) {
            Helper.DownloadImage(url, callback);
        }

        /// <summary>
        /// Copies the image, keeping pixels inside the inscribed circle and making all others fully
        /// transparent. For a square 256 by 256 image, the centre is (128, 128) and r is 128. The
        /// corner pixel (0, 0) lies at squared distance 32768, above 16384, so it is cleared.
        /// </summary>
        private static Texture2D TrimImage(Texture2D image) {
            int x = image.height;
            int y = image.width;

            float xc = x / 2.0f;
            float yc = y / 2.0f;
            float r = x / 2.0f;

            Color[] pixels = image.GetPixels(0, 0, image.width, image.height);

            Texture2D tex = new Texture2D(x, y, TextureFormat.ARGB32, false);

            for (int i = 0; i < x * y; i++) {
                // Dividing i by the width gives the row and the remainder the column, matching the
                // row-by-row order of GetPixels.
                int px = Mathf.FloorToInt(i / y);
                int py = Mathf.FloorToInt(i - px * y);

                if ((r * r) >= (py - xc) * (py - xc) + (px - yc) * (px - yc)) {
                    tex.SetPixel(py, px, pixels[i]);
                } else {
                    tex.SetPixel(py, px, new Color(0, 0, 0, 0));
                }
            }

            // Apply uploads all the SetPixel changes; without it the texture would show none of
            // them.
            tex.Apply();

            return tex;
        }

        private static Texture2D _defaultImage;

        /// <summary>
        /// Loaded once from the UI asset bundle and shared by every instance.
        /// </summary>
        private static Texture2D DefaultImage {
            get {
                if (_defaultImage == null) {
                    _defaultImage = UnityPersistentSingleton<Wendy>.Instance
                        .GetAssetBundleRef(AssetBundleId.UIAssets)
                        .LoadAsset<Texture2D>("UI/default_user_image");
                }

                return _defaultImage;
            }
        }
    }
}

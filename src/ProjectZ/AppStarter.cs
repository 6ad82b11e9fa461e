/*
 * Boots the app. Awake sets the Mixpanel token and identifies the user, then touches the wallet.
 * Start waits a frame and grants a one-time starting balance, recorded in the persistent store. It
 * then loads the asset bundle state scene additively, followed by the first motion comic scene or
 * the app initializer.
 */
using System.Collections;
using UnityEngine;

using Cynora.MixpanelBridge;
using Cynora.Persistence;

namespace Cynora.ProjectZ
{
    public class AppStarter : MonoBehaviour
    {
        private const string DEV_MIXPANEL_TOKEN = "YOUR_DEV_MIXPANEL_TOKEN";
        private const string PROD_MIXPANEL_TOKEN = "YOUR_PROD_MIXPANEL_TOKEN";

        void Awake() {
            // Setup mixpanel
            Mixpanel.Token = DEV_MIXPANEL_TOKEN;
            // The same DistinctId is used for both the event identity and the people profile.
            Mixpanel.Identify(Mixpanel.DistinctId);
            Mixpanel.People.Identify(Mixpanel.DistinctId);

            // Warm up wallet
            Wallet.Instance.DepositCash(0);
        }

        IEnumerator Start() {
            // Waiting until the end of the first frame lets the other objects in the scene finish
            // Start before the broadcasts below.
            yield return new WaitForEndOfFrame();

            IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
            // The InitialAmountDeposited flag limits the grant of 100 cash and 5 gold to once per
            // persistent store. The flag is saved right away, and listeners hear the same amounts
            // that were deposited.
            if (!persistentStore.HasKey("InitialAmountDeposited")) {
                Wallet.Instance.DepositCash(100); 
                Wallet.Instance.DepositGold(5);
                Messenger.Broadcast<uint>("OnInitialCashDeposited", 100);
                Messenger.Broadcast<uint>("OnInitialGoldDeposited", 5);
                persistentStore.SetBool("InitialAmountDeposited", true);
                persistentStore.Save();
            }
            // FirstTimeGameStarted is broadcast on every launch, not only the first one.
            Messenger.Broadcast("FirstTimeGameStarted");

            // Nothing here stores the MotionComic-Scene1 key, so each launch goes to the comic
            // until something else sets it.
            if (!persistentStore.HasKey("MotionComic-Scene1")) {
                yield return Application.LoadLevelAdditiveAsync("AssetBundleStateScene");
                yield return Application.LoadLevelAsync("MotionComic-Scene1");
            } else {
                yield return Application.LoadLevelAdditiveAsync("AssetBundleStateScene");
                yield return Application.LoadLevelAsync("AppInitializer");
            }
        } 
    }
}

/*
 * Posts gameplay and economy statistics to a URL taken from the general config. Each wallet
 * earning or spending, each mission's zombie kill count and each verified purchase price becomes
 * one small JSON update, sent as the form field gameProperties. Earnings flagged as coming from
 * in-app purchases are skipped; purchases are logged as revenue after receipt verification
 * instead. In debug builds every property name gets a dev_ prefix, and requests are coroutines
 * whose responses are not read.
 */
using UnityEngine;
using Cynora.Behaviours;
using Cynora.ProjectZ.IAP;
using Cynora.IAP;

namespace Cynora.ProjectZ
{
	public class GameStatisticsLogger : UnityPersistentSingleton<GameStatisticsLogger>
	{
		private string url;

		/// <summary>
		/// Subscribing in Start needs the wallet, message and store singletons to exist by then;
		/// the URL is read once here, so later config updates do not change it.
		/// </summary>
		void Start () {
			SetUrl ();
			Wallet.Instance.CashEarned += OnCashDeposited;
			Wallet.Instance.GoldEarned += OnGoldDeposited;
			Wallet.Instance.CashSpent += OnCashWithdrawn;
			Wallet.Instance.GoldSpent += OnGoldWithdrawn;
			Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
			IAPManager.Instance.Store.PurchaseSucceeded += OnPurchaseSucceeded;
		}

		private void SetUrl(){
			url = GeneralConfig.Instance.Config ["gameStatsLoggerURL"] as string;
		}

		private void OnCashDeposited(uint cash, uint cashEarned, bool fromIAP){
			if(!fromIAP){
				WWWForm form = new WWWForm();		
				// Example: 50 cash earned outside debug sends {"gameId": "DAU",
				// "updates":[{"cashEarned":50}]}.
				string data = "{\"gameId\": \"DAU\", \"updates\":[{\"" + GetPropertyName ("cashEarned") + "\":" + (int)cashEarned + "}]}";
				form.AddField ("gameProperties", data);
				StartCoroutine (SendData (form));
			}
		}
		
		private void OnGoldDeposited(uint gold, uint goldEarned, bool fromIAP){
			if(!fromIAP){
				WWWForm form = new WWWForm();		
				string data = "{\"gameId\": \"DAU\", \"updates\":[{\"" + GetPropertyName ("goldEarned") + "\":" + (int)goldEarned + "}]}";
				form.AddField ("gameProperties", data);
				StartCoroutine (SendData (form));
			}
		}

		private void OnCashWithdrawn(uint cash, uint goldSpent){
			WWWForm form = new WWWForm();		
			// The second argument is the amount spent, logged under cashSpent.
			string data = "{\"gameId\": \"DAU\", \"updates\":[{\"" + GetPropertyName ("cashSpent") + "\":" + (int)goldSpent + "}]}";
			form.AddField ("gameProperties", data);
			StartCoroutine (SendData (form));
		}

		private void OnGoldWithdrawn(uint gold, uint goldSpent){
			WWWForm form = new WWWForm();		
			string data = "{\"gameId\": \"DAU\", \"updates\":[{\"" + GetPropertyName ("goldSpent") + "\":" + (int)goldSpent + "}]}";
			form.AddField ("gameProperties", data);
			StartCoroutine (SendData (form));
		}
		
		private void OnPurchaseSucceeded(IAPStore store, IAPTransaction transaction){
			// Revenue is logged only once the receipt verifier reports success.
			IAPReceiptVerifier verifier = IAPReceiptVerifier.BuildVerifier(transaction);
			verifier.StartVerification((bool verified) => {
				OnPurchaseVerificationDone(transaction, verified);
			});
		}

		private void OnPurchaseVerificationDone(IAPTransaction transaction, bool verified){
			if(verified){
				Debug.Log("Verified");
				WWWForm form = new WWWForm();		
				// Rounded to two decimals and formatted with the invariant culture so the
				// separator is a dot; the value goes out as a JSON string, such as "4.99".
				string data = "{\"gameId\": \"DAU\", \"updates\":[{\"" + GetPropertyName ("revenue") + "\":\"" + System.Math.Round((double)(float)transaction.Item.PriceInBaseCurrency, 2).ToString(System.Globalization.CultureInfo.InvariantCulture) + "\"}]}";
				form.AddField ("gameProperties", data);
				StartCoroutine (SendData (form));
			}
		}

		private void OnMissionEnd(MissionEndEventArgs e){
			WWWForm form = new WWWForm();		
			string data = "{\"gameId\": \"DAU\", \"updates\":[{\"" + GetPropertyName ("zombieKilled") + "\":" + (int)e.QuestEndStats.ZombiesKilledCount + "}]}";
			form.AddField ("gameProperties", data);
			StartCoroutine (SendData (form));
		}

		private System.Collections.IEnumerator SendData(WWWForm form){
			// The using block disposes the request when the coroutine resumes after it completes.
			using (WWW www = new WWW(url, form)) {
				yield return www;
			}
		}

		private string GetPropertyName(string propertyName){
			if(AppInfo.Instance.IsDebug){
				return "dev_" + propertyName;	
			}
			return propertyName;
		}
	}
}

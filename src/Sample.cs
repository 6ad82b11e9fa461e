/*
 * Manual test harness for PromocodeProvider. Start sets up the provider and subscribes to its
 * result events. OnGUI draws two text fields and one button per request, and each request is sent
 * with a one-element list holding the typed user id. Every handler stores the JSON-encoded reply
 * or the error text in result, which the label at the bottom shows.
 */
using UnityEngine;
using System.Collections;
using Cynora.Promocode;
using System.Collections.Generic;

public class Sample : MonoBehaviour {
	public string userID = "33444";
	public string promocode = "lk0g";
	public string result = string.Empty;

	// Use this for initialization
	void Start () {
		// Setup comes before the event subscriptions that use PromocodeProvider.Instance. A null
		// base URL is passed here.
		PromocodeProvider.InitWithGame ("DAU", BuildType.Prod, null);
		PromocodeProvider.Instance.RewardSucceeded += Reward;
		PromocodeProvider.Instance.RewardFailed += RewardFailed;
		PromocodeProvider.Instance.RedeemSucceeded += Redeemed;
		PromocodeProvider.Instance.RedeemFailed += RedeemFailed;
		PromocodeProvider.Instance.PromocodeQuerySucceeded += GetPromocode;
		PromocodeProvider.Instance.RedeemStatusSucceeded += RedeemStatus;
		PromocodeProvider.Instance.GiftsFetchSucceeded += GiftReceived;
		PromocodeProvider.Instance.GiftsFetchFailed += GiftFailed;
	}

	void GetPromocode (List<string> userId, Hashtable promocodeData) {

		result = MiniJSON.jsonEncode (promocodeData);
		Debug.Log ("Promocode is " + result);

	}

	void MixpanelGetPromocode (string promocode) {
		Debug.Log ("Mixpanel Promocode is " + promocode);
	}


	void Redeemed (List<string> userIds, Hashtable gifts) {

		result = MiniJSON.jsonEncode (gifts);
		Debug.Log ("Redeem Result " + gifts);
	}

	void RedeemStatus (List<string> userIds, ArrayList gifts) {
		result = MiniJSON.jsonEncode (gifts);
	}

	/// <summary>
	/// Reads only the first entry, so an empty reply list throws.
	/// </summary>
	void Reward(List<string> userIds, ArrayList gifts) {
		result = MiniJSON.jsonEncode (gifts);
		Hashtable reward = gifts [0] as Hashtable;

		Debug.Log ("Reward Result is " + reward["userId"]);
	}

	void RewardFailed(List<string> userIds, string error) {
		result = error;
		Debug.Log ("Reward Result is " + error);
	}

	void RedeemFailed(List<string> userIds, string error) {
		result = error;
		Debug.Log ("Result failed " + error);
	}

	void GiftReceived(ArrayList gifts) {
		result = MiniJSON.jsonEncode (gifts);
	}

	void GiftFailed(string error) {
		result = error;
	}

	void OnGUI () {
		// Each text field returns the edited text every frame, capped at 25 characters.
		userID = GUI.TextField(new Rect(10, 10, 200, 20), userID, 25);
		promocode = GUI.TextField(new Rect(220, 10, 200, 20), promocode, 25);

		if (GUI.Button (new Rect (10, 40, 200, 50), "Promocode")) {
			PromocodeProvider.Instance.QueryPromocode (new List<string>() {userID}, PromocodeType.ReferralUsers);
		}

		if (GUI.Button (new Rect (10, 100, 200, 50), "Redeem")) {
			// Redeem sends the promocode field together with the user id. The reply arrives in
			// Redeemed or RedeemFailed.
			PromocodeProvider.Instance.Redeem (new List<string>() {userID}, promocode);
		}

		if (GUI.Button (new Rect (10, 170, 200, 50), "RedeemStatus")) {
			PromocodeProvider.Instance.GetRedeemStatus (new List<string>() {userID});
		}

		if (GUI.Button (new Rect (10, 240, 200, 50), "Rewards")) {
			PromocodeProvider.Instance.GetPendingRewards (new List<string>() {userID});
		}

		if (GUI.Button (new Rect (10, 300, 200, 50), "Gifts")) {
			PromocodeProvider.Instance.GetGifts ();
		}

		GUI.Label (new Rect (220, 70, 700, 100), "Result = " + result);
	}
}

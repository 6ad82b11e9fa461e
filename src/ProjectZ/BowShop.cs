using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// Singleton created on first access. It reads the bows on sale from Resources and registers
	/// each with the PurchaseableManager, which keeps which of them were bought.
	/// </summary>
	public class BowShop
	{
		private const string BOWS_FILE_PATH = "Data/Bows/Bows";

		private static BowShop instance;

		private List<Bow> bows = new List<Bow>();

		private BowShop()
		{
			TextAsset asset = Resources.Load<TextAsset>(BOWS_FILE_PATH);
			Hashtable data = MiniJSON.jsonDecode(asset.text) as Hashtable;

			foreach (Hashtable bowData in data["bows"] as ArrayList)
			{
				Bow bow = new Bow(bowData);
				bows.Add(bow);
				PurchaseableManager.Instance.RegisterPurchaseable(bow.Purchaseable, bow.Cost);
			}

			DefaultBow = GetBow(data["defaultBow"] as string);
		}

		public static BowShop Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new BowShop();
				}
				return instance;
			}
		}

		/// <summary>
		/// The bow a tutorial mission is played with.
		/// </summary>
		public Bow DefaultBow { get; private set; }

		/// <summary>
		/// Returns null for an unknown id.
		/// </summary>
		public Bow GetBow(string id)
		{
			return bows.Find(bow => bow.Id == id);
		}

		/// <summary>
		/// In the order of the shop's data.
		/// </summary>
		public List<Bow> GetAllBows()
		{
			return new List<Bow>(bows);
		}

		/// <summary>
		/// The bow played with most; the first in the shop's order on a tie.
		/// </summary>
		public Bow GetMostUsedBow()
		{
			Bow mostUsed = bows[0];
			foreach (Bow bow in bows)
			{
				if (bow.UseCount > mostUsed.UseCount)
				{
					mostUsed = bow;
				}
			}
			return mostUsed;
		}

		/// <summary>
		/// Pays for the bow from the wallet; once paid it is among the Loadout's owned bows.
		/// </summary>
		public void PurchaseBow(Bow bow, PurchaseCurrency currency)
		{
			PurchaseAttemptResult result = PurchaseableManager.Instance.Purchase(bow.Purchaseable, currency);
			if (result != PurchaseAttemptResult.Success)
			{
				Debug.LogWarning(string.Format("Bow {0} not bought: {1}", bow.Id, result));
			}
		}
	}
}

using System.Collections.Generic;
using Cynora.Persistence;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// The player's gear: the equipped bow (kept by id in the persistent store, none until one is
	/// equipped) and the bows bought in the BowShop.
	/// </summary>
	public class Loadout
	{
		private const string CURRENT_BOW_KEY = "currentBow";

		private static Loadout instance;

		public static Loadout Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new Loadout();
				}
				return instance;
			}
		}

		/// <summary>
		/// One of the BowShop's bows, or null. Setting null forgets the equipped bow.
		/// </summary>
		public Bow CurrentBow
		{
			get
			{
				IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
				return store.HasKey(CURRENT_BOW_KEY) ? BowShop.Instance.GetBow(store.GetString(CURRENT_BOW_KEY, null)) : null;
			}
			set
			{
				IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
				if (value == null)
				{
					store.DeleteKey(CURRENT_BOW_KEY);
				}
				else
				{
					store.SetString(CURRENT_BOW_KEY, value.Id);
				}
				store.Save();
			}
		}

		/// <summary>
		/// The shop's bows already bought, in the shop's order.
		/// </summary>
		public List<Bow> OwnedBows
		{
			get
			{
				return BowShop.Instance.GetAllBows().FindAll(
					bow => PurchaseableManager.Instance.GetPurchaseState(bow.Purchaseable) == PurchaseState.Purchased);
			}
		}
	}
}

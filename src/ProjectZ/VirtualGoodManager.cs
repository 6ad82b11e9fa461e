using System.Collections;
using UnityEngine;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// Singleton created on first access. It reads the virtual goods from Resources and registers
    /// each with the PurchaseableManager, so they can be bought through the Wallet.
    /// </summary>
    public class VirtualGoodManager
    {
        private const string VIRTUAL_GOODS_FILE_PATH = "Data/VirtualGoods/VirtualGoods";

        private static VirtualGoodManager instance;

        private VirtualGoodManager()
        {
            TextAsset asset = Resources.Load<TextAsset>(VIRTUAL_GOODS_FILE_PATH);
            Hashtable data = MiniJSON.jsonDecode(asset.text) as Hashtable;

            CapacityRefill = new CapacityIncrement(data["capacityRefill"] as Hashtable);
            PurchaseableManager.Instance.RegisterPurchaseable(CapacityRefill.Purchaseable, CapacityRefill.Cost);
        }

        public static VirtualGoodManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new VirtualGoodManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// The arrow refill offered when the archer runs out of arrows.
        /// </summary>
        public CapacityIncrement CapacityRefill { get; private set; }
    }
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cynora.Persistence;
using Cynora.Types;
using Cynora.Types.Generic;
using Cynora.ProjectZ.BobTheBuilder;

using Wendy = Cynora.ProjectZ.BobTheBuilder.Wendy;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// A bow the shop sells, read from the shop's data. Its model is loaded from the characters
	/// bundle the first time it is activated and kept across scenes afterwards. Each component
	/// has upgrade levels 1 to its maximum (0 is the bare bow); the levels activated and the level
	/// equipped are kept in the persistent store, and an attribute's current value is its minimum
	/// plus the deltas of every equipped level.
	/// </summary>
	public class Bow
	{
		private string modelPath;
		private GameObject model;
		private RangedType<int> power;
		private RangedType<float> stability;
		private RangedType<int> pins;
		private RangedType<int> capacity;
		private Dictionary<BowComponentCode, List<BowComponentUpgrade>> upgrades = new Dictionary<BowComponentCode, List<BowComponentUpgrade>>();

		public Bow(Hashtable bowData)
		{
			Id = bowData["id"] as string;
			Name = bowData["name"] as string;
			Purchaseable = new Purchaseable(bowData["purchaseable"] as Hashtable);
			Cost = Cost.CreateFromConfigData(bowData["cost"] as Hashtable);
			modelPath = bowData["modelPath"] as string;
			Quiver = new Quiver(bowData["quiver"] as Hashtable);
			RegionId = bowData["regionId"] as string;
			ModelImagePath = bowData["modelImagePath"] as string;
			power = RangedType<int>.ExtractFromHashtable<int>(bowData["power"] as Hashtable);
			stability = RangedType<float>.ExtractFromHashtable<float>(bowData["stability"] as Hashtable);
			pins = RangedType<int>.ExtractFromHashtable<int>((bowData["bowSight"] as Hashtable)["pins"] as Hashtable);
			capacity = Quiver.Capacity;

			Hashtable upgradesData = bowData["upgrades"] as Hashtable;
			foreach (string componentId in upgradesData.Keys)
			{
				var levels = new List<BowComponentUpgrade>();
				foreach (Hashtable upgradeData in upgradesData[componentId] as ArrayList)
				{
					var upgrade = new BowComponentUpgrade(string.Format("{0}-{1}-{2}", Id, componentId, levels.Count + 1), upgradeData);
					PurchaseableManager.Instance.RegisterPurchaseable(upgrade.Purchaseable, upgrade.Cost);
					levels.Add(upgrade);
				}
				upgrades[BowComponentCode.GetComponent(componentId)] = levels;
			}
			UpdateAttributes();
		}

		public string Id { get; private set; }

		public string Name { get; private set; }

		public Purchaseable Purchaseable { get; private set; }

		public Cost Cost { get; private set; }

		public Quiver Quiver { get; private set; }

		public string RegionId { get; private set; }

		public string ModelImagePath { get; private set; }

		public RangedType<int> Power { get; private set; }

		public RangedType<float> Stability { get; private set; }

		public BowSight BowSight { get; private set; }

		/// <summary>
		/// How many missions were played with this bow (its model taken into a mission).
		/// </summary>
		public int UseCount
		{
			get { return PersistentStoreFactory.GetPersistentStore().GetInt("bowUseCount." + Id, 0); }
		}

		public BowComponentUpgrade GetUpgrade(BowComponentCode component, int level)
		{
			return upgrades[component][level - 1];
		}

		public int GetMaxUpgradeLevel(BowComponentCode component)
		{
			return upgrades[component].Count;
		}

		public int GetLastActivatedUpgrade(BowComponentCode component)
		{
			return PersistentStoreFactory.GetPersistentStore().GetInt(UpgradeKey(component, "activated"), 0);
		}

		public int GetLastEquippedLevel(BowComponentCode component)
		{
			return PersistentStoreFactory.GetPersistentStore().GetInt(UpgradeKey(component, "equipped"), 0);
		}

		public bool IsUpgradeActivated(BowComponentCode component, int level)
		{
			return level <= GetLastActivatedUpgrade(component);
		}

		/// <summary>
		/// Makes the level (and so every level below it) available to equip, and equips it when asked.
		/// </summary>
		public void ActivateUpgrade(BowComponentCode component, int level, bool equip)
		{
			IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
			store.SetInt(UpgradeKey(component, "activated"), Mathf.Max(level, GetLastActivatedUpgrade(component)));
			store.Save();
			if (equip)
			{
				EquipUpgrade(component, level);
			}
		}

		/// <summary>
		/// Any activated level, 0 (the bare component) included; the attributes follow.
		/// </summary>
		public void EquipUpgrade(BowComponentCode component, int level)
		{
			IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
			store.SetInt(UpgradeKey(component, "equipped"), level);
			store.Save();
			UpdateAttributes();
		}

		/// <summary>
		/// The share of all upgrade levels activated, 0 to 100.
		/// </summary>
		public float GetBowUpgradePercentage()
		{
			int activated = 0, all = 0;
			foreach (BowComponentCode component in upgrades.Keys)
			{
				activated += GetLastActivatedUpgrade(component);
				all += GetMaxUpgradeLevel(component);
			}
			return all == 0 ? 100f : activated * 100f / all;
		}

		public BaseValue GetAttributeValue(BowAttributeCode attribute)
		{
			return AttributeValue(attribute, Power.Current, Stability.Current, BowSight.Pins.Current, Quiver.Capacity.Current);
		}

		/// <summary>
		/// The top of the attribute's range, which the bow reaches with every component at its top
		/// level.
		/// </summary>
		public BaseValue GetMaxAttributeValue(BowAttributeCode attribute)
		{
			return AttributeValue(attribute, power.Maximum, stability.Maximum, pins.Maximum, capacity.Maximum);
		}

		public void AcquireAndActivateModel()
		{
			IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
			store.SetInt("bowUseCount." + Id, UseCount + 1);
			store.Save();

			if (model == null)
			{
				IAssetBundleRef assetBundle = Wendy.Instance.GetAssetBundleRef(AssetBundleId.Characters);
				model = Object.Instantiate(assetBundle.LoadAsset<GameObject>(modelPath));
				Wendy.Instance.ReleaseAssetBundleRef(assetBundle);
			}

			model.SetActive(true);
		}

		/// <summary>
		/// Hides the model if one was loaded; it stays loaded for the next activation.
		/// </summary>
		public void DeactivateModel()
		{
			if (model != null)
			{
				model.SetActive(false);
			}
		}

		private static BaseValue AttributeValue(BowAttributeCode attribute, int power, float stability, int pins, int capacity)
		{
			if (attribute == BowAttributeCode.Power) return new IntBackedValue(power);
			if (attribute == BowAttributeCode.Stability) return new FloatBackedValue(stability);
			if (attribute == BowAttributeCode.BowSight) return new IntBackedValue(pins);
			if (attribute == BowAttributeCode.QuiverCapacity) return new IntBackedValue(capacity);
			// No bow carries a flashlight.
			return new IntBackedValue(0);
		}

		private string UpgradeKey(BowComponentCode component, string what)
		{
			return string.Format("bowUpgrades.{0}.{1}.{2}", Id, component.Id, what);
		}

		// Each attribute's minimum plus the deltas of the levels equipped on every component.
		private void UpdateAttributes()
		{
			var delta = new BowUpgradeDelta();
			foreach (BowComponentCode component in upgrades.Keys)
			{
				for (int level = 1; level <= GetLastEquippedLevel(component); level++)
				{
					BowComponentUpgrade upgrade = GetUpgrade(component, level);
					delta.powerDelta += upgrade.PowerDelta;
					delta.stabilityDelta += upgrade.StabilityDelta;
					delta.bowSightDelta += upgrade.BowSightDelta;
					delta.capacityDelta += upgrade.CapacityDelta;
				}
			}
			Power = new RangedType<int>(power.Minimum, power.Maximum, power.Minimum + delta.powerDelta);
			Stability = new RangedType<float>(stability.Minimum, stability.Maximum, stability.Minimum + delta.stabilityDelta);
			BowSight = new BowSight(new RangedType<int>(pins.Minimum, pins.Maximum, pins.Minimum + delta.bowSightDelta));
			Quiver.Capacity = new RangedType<int>(capacity.Minimum, capacity.Maximum, capacity.Minimum + delta.capacityDelta);
		}
	}

	/// <summary>
	/// The sight's pins shown while the archer zooms.
	/// </summary>
	public class BowSight
	{
		public BowSight(RangedType<int> pins)
		{
			Pins = pins;
		}

		public RangedType<int> Pins { get; private set; }
	}

	/// <summary>
	/// The arrows a bow holds: its capacity starts at the minimum of its range.
	/// </summary>
	public class Quiver
	{
		public Quiver(Hashtable quiverData)
		{
			Capacity = RangedType<int>.ExtractFromHashtable<int>(quiverData["capacity"] as Hashtable);
		}

		public RangedType<int> Capacity { get; internal set; }
	}
}

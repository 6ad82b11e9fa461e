using System.Collections;
using UnityEngine;
using Cynora.Types.Generic;
using Cynora.ProjectZ.BobTheBuilder;

using Wendy = Cynora.ProjectZ.BobTheBuilder.Wendy;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// A bow the shop sells, read from the shop's data. Its model is loaded from the characters
	/// bundle the first time it is activated and kept across scenes afterwards.
	/// </summary>
	public class Bow
	{
		private string modelPath;
		private GameObject model;

		public Bow(Hashtable bowData)
		{
			Id = bowData["id"] as string;
			Name = bowData["name"] as string;
			Purchaseable = new Purchaseable(bowData["purchaseable"] as Hashtable);
			Cost = Cost.CreateFromConfigData(bowData["cost"] as Hashtable);
			modelPath = bowData["modelPath"] as string;
			Quiver = new Quiver(bowData["quiver"] as Hashtable);
		}

		public string Id { get; private set; }

		public string Name { get; private set; }

		public Purchaseable Purchaseable { get; private set; }

		public Cost Cost { get; private set; }

		public Quiver Quiver { get; private set; }

		public void AcquireAndActivateModel()
		{
			if (model == null)
			{
				IAssetBundleRef assetBundle = Wendy.Instance.GetAssetBundleRef(AssetBundleId.Characters);
				model = (GameObject) Object.Instantiate(assetBundle.LoadAsset<GameObject>(modelPath));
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

		public RangedType<int> Capacity { get; private set; }
	}
}

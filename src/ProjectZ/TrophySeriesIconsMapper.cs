namespace Cynora.ProjectZ
{
	using UnityEngine;
	using Cynora.ProjectZ.BobTheBuilder;

	/// <summary>
	/// The trophy series' mission icons as textures, loaded from the UI bundle by the icon paths
	/// QuestIconManager keeps.
	/// </summary>
	public class TrophySeriesIconsMapper
	{
		private static TrophySeriesIconsMapper instance;

		public static TrophySeriesIconsMapper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new TrophySeriesIconsMapper();
				}
				return instance;
			}
		}

		public Texture GetMissionUnlockedIcon(Mission mission)
		{
			IAssetBundleRef assetBundleRef = Wendy.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
			Texture icon = assetBundleRef.LoadAsset<Texture>(QuestIconManager.Instance.GetStarQuestUnlockedIcon(mission));
			Wendy.Instance.ReleaseAssetBundleRef(assetBundleRef);
			return icon;
		}
	}
}

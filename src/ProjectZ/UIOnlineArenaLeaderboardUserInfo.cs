/*
 * Fills one leaderboard row with a player's rank, name and trophy count, and shows the outline
 * sprite only when the row belongs to the local player.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UIOnlineArenaLeaderboardUserInfo : MonoBehaviour
	{
		#region Public Members

		public UILabel lbRank;
		public UILabel lbName;
		public UILabel lbTrophies;
		public UISprite sprtOutline;

		#endregion

		#region Public Methods

		public void SetUserInfo(int rank, string name, int trophies, bool myData)
		{
			lbRank.text = rank.ToString();
			lbName.text = name;
			lbTrophies.text = trophies.ToString();
			sprtOutline.gameObject.SetActive(myData);
		}

		#endregion
	}
}

/*
 * A persistent singleton that only holds Inspector-assigned alert styling: UI root, atlas,
 * background texture, font and sprite names. It has no behaviour of its own.
 */
using UnityEngine;

using Cynora.Behaviours;

namespace Cynora.GUI.nGUI
{
	public class AlertViewManager : UnityPersistentSingleton<AlertViewManager>
	{
		public GameObject   UIRoot;
        public UIAtlas      atlas;
        public Texture      backgroundTexture;
        public Font         font;

		public string	    alertBoxSpriteName;
		public string	    titleBackgroundSpriteName;
		public string	    otherButtonSpriteName;
		public string	    cancelButtonSpriteName;

		public AlertViewManager ()
		{
		}
	}
}

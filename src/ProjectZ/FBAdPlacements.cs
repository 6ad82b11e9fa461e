using Cynora.Ads.Facebook;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// Placement used for the Android quest-over screen ads.
    /// </summary>
    public static class FBAdPlacements
    {
        public static readonly FBAdPlacement QuestOver = FBAdPlacement.New("YOUR_FB_PLACEMENT_ID", "Android: Quest Over Screen");
    }
}

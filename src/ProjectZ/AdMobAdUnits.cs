using Cynora.Ads.AdMob;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// Ad unit used for the Android quest-over screen ads.
    /// </summary>
    public static class AdMobAdUnits
    {
        public static readonly AdMobAdUnit QuestOver = AdMobAdUnit.New("YOUR_ADMOB_UNIT_ID", "Android: Quest Over Screen");
    }
}

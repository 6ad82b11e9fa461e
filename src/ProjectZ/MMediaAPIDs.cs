/*
 * Holds the MMedia ad placement used on the quest-over screen.
 */
namespace Cynora.ProjectZ
{
    using Cynora.Ads.MMedia;

    public static class MMediaAPIDs
    {
        public static readonly MMediaAPID QuestOver = MMediaAPID.New("YOUR_MMEDIA_APID", "Android: Quest Over Screen");
    }
}

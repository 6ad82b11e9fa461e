namespace Cynora.ProjectZ
{
    /// <summary>
    /// Kind of a series. A series' "type" in the region data is one of these names.
    /// </summary>
    public enum SeriesType
    {
        TutorialSeries,
        HuntingSeries,
        TrophySeries,
        ContractKillingSeries,
        ChallengeSeries,
        CollectAndKillSeries
    }
}

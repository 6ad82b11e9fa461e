namespace Cynora.ProjectZ.BobTheBuilder
{
    /// <summary>
    /// What Wendy's update is doing, in order: the manifest, the bundle downloads, then unzipping
    /// them. None is zero, so an update not yet begun reads as None.
    /// </summary>
    public enum UpdateStage
    {
        None,
        UpdatingAssetBundleManifest,
        DownloadingAssetBundle,
        PreparingAssetBundles
    }
}

namespace Cynora.ProjectZ.BobTheBuilder
{
    /// <summary>
    /// A bundle holds either assets or scenes.
    /// </summary>
    public enum AssetBundleType
    {
        Assets,
        Scenes
    }
}

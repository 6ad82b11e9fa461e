namespace Cynora.ProjectZ.BobTheBuilder
{
    /// <summary>
    /// Work that runs on its own while callers poll it: Progress goes from 0 to 1, Done is set at
    /// the end whether it succeeded or not.
    /// </summary>
    public interface IAsyncOperation
    {
        bool Done { get; }
        float Progress { get; }
    }
}

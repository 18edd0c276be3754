/// <summary>
/// Receives progress as current-of-maximum counts plus status messages, optionally flagged as
/// errors.
/// </summary>
public interface ProgressListener
{
    void onProgressUpdate(long currentProgress, long maxProgress);
    void onMessageUpdate(string message, bool isError = false);
}

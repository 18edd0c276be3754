public interface ProgressListener
{
    void onProgressUpdate(long currentProgress, long maxProgress);
    void onMessageUpdate(string onMessageUpdate, bool isError = false);
}

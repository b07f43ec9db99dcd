// What a WWW2 download reports to its owner: start, progress, error, retry, timeout, done.
public interface IWWWCallBack
{
    void onStart(WWW2 www);
    void onProgress(WWW2 www, float progress);
    void onError(WWW2 www, string error);
    void onRetry(WWW2 www);
    void onTimeout(WWW2 www);
    void onDone(WWW2 www);
}

// One entry of the app's global timer: calls back every interval seconds, or once.
public class UtilTimer
{
    public delegate void OnTimerCallback();

    public float interval;
    public float nextTime;
    public bool once;
    public OnTimerCallback callback;

    public UtilTimer(float interval, bool once, OnTimerCallback callback, float now)
    {
        this.interval = interval;
        this.once = once;
        this.callback = callback;
        this.nextTime = now + interval;
    }
}

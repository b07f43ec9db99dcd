// The app's plain singleton base: one instance per type, made on first use of Me.
public class TSingleton<T> where T : class, new()
{
    private static T ms_instance;

    public static T Me
    {
        get
        {
            if (null == ms_instance)
            {
                ms_instance = new T();
            }
            return ms_instance;
        }
    }
}

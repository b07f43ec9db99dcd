// The app's explicit singleton base: Me stays null until CreateSingleton, and again after DestroySingleton.
public class TSingletonX<T> where T : class, new()
{
    private static T ms_instance;

    public static T Me
    {
        get { return ms_instance; }
    }

    public static void CreateSingleton()
    {
        if (null == ms_instance)
        {
            ms_instance = new T();
        }
    }

    public static void DestroySingleton()
    {
        ms_instance = null;
    }
}

// The app's spawning MonoBehaviour singleton base: when no T is in the scene, a GameObject named after T is made to hold one.
using UnityEngine;

namespace com.welvilin
{
    public class SingletonSpawningMonoBehaviour<T> : SingletonMonoBehaviour<T> where T : MonoBehaviour
    {
        public static new T Singleton
        {
            get
            {
                if (null == SingletonMonoBehaviour<T>.Instance)
                {
                    GameObject holder = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(holder);
                    holder.AddComponent<T>();
                }
                return SingletonMonoBehaviour<T>.Instance;
            }
        }

        public static new T Instance
        {
            get { return Singleton; }
        }
    }
}

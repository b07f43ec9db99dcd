// The app's spawning MonoBehaviour singleton base: when no T is in the scene, a GameObject named after T is made to hold one.
using UnityEngine;

namespace com.welvilin
{
    public class SingletonSpawningMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T ms_instance;

        public static T Singleton
        {
            get
            {
                if (null == ms_instance)
                {
                    ms_instance = FindObjectOfType<T>();
                }
                if (null == ms_instance)
                {
                    GameObject holder = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(holder);
                    ms_instance = holder.AddComponent<T>();
                }
                return ms_instance;
            }
        }

        public static T Instance
        {
            get { return Singleton; }
        }

        protected virtual void Awake()
        {
            if (null == ms_instance)
            {
                ms_instance = this as T;
            }
        }

        protected virtual void OnDestroy()
        {
            if (ms_instance == this)
            {
                ms_instance = null;
            }
        }
    }
}

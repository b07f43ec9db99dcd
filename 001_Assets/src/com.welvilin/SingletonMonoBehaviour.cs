// The app's MonoBehaviour singleton base: Instance is the component of type T in the scene (the one that woke first, an active one, else a hidden one).
using UnityEngine;

namespace com.welvilin
{
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T ms_instance;

        public static T Instance
        {
            get
            {
                if (null == ms_instance)
                {
                    ms_instance = FindObjectOfType<T>();
                }
                if (null == ms_instance)
                {
                    // one that woke under a root that has been hidden since
                    T[] all = Resources.FindObjectsOfTypeAll<T>();
                    ms_instance = all.Length > 0 ? all[0] : null;
                }
                return ms_instance;
            }
        }

        public static T Singleton
        {
            get { return Instance; }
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

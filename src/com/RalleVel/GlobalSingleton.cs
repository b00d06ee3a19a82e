using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// Singleton that outlives scene loads: the first use creates it on its own GameObject.
    /// </summary>
    public class GlobalSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject holder = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(holder);
                    _instance = holder.AddComponent<T>();
                }
                return _instance;
            }
        }
    }
}

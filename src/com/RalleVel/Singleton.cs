using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// Scene singleton: Instance is the live T of the loaded scene, found once and kept until it is
    /// destroyed.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                return _instance;
            }
        }
    }
}

using UnityEngine;

namespace WeldaTix
{
    /// <summary>
    /// A behaviour with one instance. Instance finds the live one, or makes an object for it that
    /// is kept across scene loads; once that object is destroyed, the next access makes a new one.
    /// </summary>
    internal class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        GameObject singletonObject = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(singletonObject);
                        _instance = singletonObject.AddComponent<T>();
                    }
                }
                return _instance;
            }
        }
    }
}

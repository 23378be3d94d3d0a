/*
 * Gives each MonoBehaviour type T one lazily found instance. Each closed Singleton<T> has its own
 * static _instance and _lock. Under that lock, Instance looks for an existing T in the scene and
 * logs an error when more than one exists. If none exists, it creates a new named GameObject
 * holding a T that survives scene loads.
 */
using UnityEngine;

namespace Scripts.Utilities
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;
        private static object _lock = new object();

        public static T Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = (T)FindObjectOfType(typeof(T));

                        if (FindObjectsOfType(typeof(T)).Length > 1)
                        {
                            Debug.LogError("[Singleton] Something went really wrong  - there should never be more than 1 singleton! Reopening the scene might fix it. [ " + typeof(T).ToString() + " ]");
                            // With duplicates, the first found object stays cached, so later calls
                            // return it without repeating the check.
                            return _instance;
                        }

                        if (_instance == null)
                        {
                            var singleton = new GameObject();
                            _instance = singleton.AddComponent<T>();
                            singleton.name = "(singleton) " + typeof(T).ToString();
                            DontDestroyOnLoad(singleton);
                        }
                    }
                    return _instance;
                }
            }
        }
    }
}

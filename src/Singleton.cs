/*
 * Generic static accessor: instance returns the cached T, searching the scene for the first object
 * of that type when nothing is cached, such as after OnDestroy clears it. It returns null once the
 * application has begun quitting.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static object _lock = new object();
    private static bool applicationIsQuitting = false;
    private static T _instance;

    public static T instance
    {
        get
        {
            if (applicationIsQuitting)
            {
                return null;
            }

            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));
                }

                return _instance;
            }
        }
    }

    public void OnDestroy()
    {
        _instance = null;
        _lock = new object();
    }

    public void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }
}

/*
 * Lazily resolves one instance of T. It first searches the scene; if none is found, it
 * instantiates a prefab loaded from Resources under T's name. The cache is refilled once Unity's
 * null check reports the instance destroyed.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<T>();
                if (s_instance == null)
                {
                    s_instance = Instantiate(Resources.Load<T>(typeof(T).Name));
                    s_instance.name = typeof(T).Name;
                }
            }
            return s_instance;
        }
    }
}

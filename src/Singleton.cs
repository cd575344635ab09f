using System;

/// <summary>
/// Lazily created single instance of T. The first read of Instance creates it and calls
/// Initialize once; Destroy calls Uninitialize and drops it, so the next read builds a new one.
/// </summary>
public class Singleton<T> where T : class
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                if (typeof(UnityEngine.Component).IsAssignableFrom(typeof(T)))
                {
                    UnityEngine.GameObject go = new UnityEngine.GameObject("[" + typeof(T).Name + "]");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    s_instance = go.AddComponent(typeof(T)) as T;
                }
                else
                {
                    s_instance = (T)Activator.CreateInstance(typeof(T), true);
                }
                Singleton<T> singleton = s_instance as Singleton<T>;
                if (singleton != null)
                {
                    singleton.Initialize();
                }
            }
            return s_instance;
        }
    }

    public static T GetInstance()
    {
        return Instance;
    }

    /// <summary>
    /// True once the instance exists; reading it does not create one.
    /// </summary>
    public static bool HasInstance
    {
        get { return s_instance != null; }
    }

    public static void Destroy()
    {
        if (s_instance == null)
        {
            return;
        }
        T inst = s_instance;
        s_instance = null;
        Singleton<T> singleton = inst as Singleton<T>;
        if (singleton != null)
        {
            singleton.Uninitialize();
        }
        UnityEngine.Component comp = inst as UnityEngine.Component;
        if (comp != null)
        {
            UnityEngine.Object.Destroy(comp.gameObject);
        }
    }

    public virtual void Initialize()
    {
    }

    public virtual void Uninitialize()
    {
    }

    /// <summary>
    /// Clears the instance's data without recreating it.
    /// </summary>
    public void Reset()
    {
        OnReset();
    }

    protected virtual void OnReset()
    {
    }
}

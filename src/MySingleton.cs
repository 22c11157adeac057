/*
 * Base class for MonoBehaviour singletons. The first component to run Awake is stored as instance,
 * and later ones are ignored. Before any Awake runs, instance is null.
 */
using UnityEngine;

public abstract class MySingleton<T> : MonoBehaviour where T : MySingleton<T>
{
    protected MySingleton()
    {
    }

    private static T m_Instance;
    public static T instance
    {
        get { return m_Instance; }
    }

    protected virtual void Awake()
    {
        if (m_Instance == null)
        {
            m_Instance = (T)this;
        }
    }

    protected void OnDestory()
    {
        m_Instance = null;
    }
}

/*
 * Plain C# singleton. The first read of instance creates T with new T(), and every later read
 * returns that same object.
 */
using UnityEngine;

public abstract class PureSingleton<T> where T : new()
{
    protected PureSingleton()
    {
    }

    static T m_Instance = default(T);
    public static T instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = new T();
            return m_Instance;
        }
    }
}

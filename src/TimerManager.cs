using System;
using UnityEngine;

/// <summary>
/// A whole-second countdown on an object, run on the frame loop: onTick gets the seconds left
/// after each second, onEnd runs at zero. GetTimer gives the object's one timer.
/// </summary>
public class TimerManager : MonoBehaviour
{
    Action<uint> m_OnTick;
    Action m_OnEnd;
    uint m_nLeft;
    float m_fNextTick;
    bool m_bRunning;

    public static TimerManager GetTimer(GameObject go)
    {
        TimerManager timer = go.GetComponent<TimerManager>();
        if (timer == null)
        {
            timer = go.AddComponent<TimerManager>();
        }
        return timer;
    }

    /// <summary>
    /// Starts counting down from seconds, replacing a countdown already running on this object.
    /// </summary>
    public void StartTimer(uint seconds, Action<uint> onTick, Action onEnd)
    {
        m_nLeft = seconds;
        m_OnTick = onTick;
        m_OnEnd = onEnd;
        m_fNextTick = 1;
        m_bRunning = true;
    }

    void Update()
    {
        if (!m_bRunning)
        {
            return;
        }
        m_fNextTick -= Time.deltaTime;
        while (m_bRunning && m_fNextTick <= 0)
        {
            m_fNextTick += 1;
            if (m_nLeft > 0)
            {
                m_nLeft--;
            }
            if (m_nLeft > 0)
            {
                if (m_OnTick != null)
                {
                    m_OnTick(m_nLeft);
                }
            }
            else
            {
                m_bRunning = false;
                if (m_OnEnd != null)
                {
                    m_OnEnd();
                }
            }
        }
    }
}

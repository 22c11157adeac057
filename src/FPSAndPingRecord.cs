/*
 * Samples frame rate and ping in every LateUpdate during a 60-second window, then reports that
 * window's average, maximum and minimum values and starts a new window. FPS is measured over
 * intervals of at least one second using wall-clock ticks. Ping is the last value stored through
 * the static SetPing, counted once per frame. When a window ends, the figures are logged and sent
 * twice through DCEvent, first as a formatted string and then as a key/value dictionary, after
 * which the window totals are reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FPSAndPingRecord : MySingleton<BattleMain>
{
    private long m_pAverageFPS;
    private long m_pMaxFPS;
    private long m_pMinFPS;
    private float m_pAveragePing;
    private float m_pMaxPing;
    private float m_pMinPing;
    /// <summary>
    /// Time.time at which the current reporting window began; it is set in Start and again after
    /// each report.
    /// </summary>
    private float m_pWindowStartTime;
    private long m_pFrameCount;
    private long m_pLastFrameTime;
    private float m_pLimitdTime = 60;//unit:second!

    private int m_pFpsIndex = 0;
    private float m_pPingSum = 0;
    private int m_pPingIndex = 0;
    /// <summary>
    /// Latest ping from SetPing; it is static so it can be set without an instance, and it is
    /// cleared at the end of each window.
    /// </summary>
    private static float m_pEveryPing = 0;
    private static long m_pFpsSum = 0;

    private void Start()
    {
        m_pWindowStartTime = Time.time;
    }

    private void PrintAllValue()
    {
        string value = string.Format(
        "AverFPS:{0}, MaxFPS:{1}, MinFPS:{2}, AverPing:{3}, MaxPing:{4}, MinPing:{5}", 
            m_pAverageFPS, m_pMaxFPS, m_pMinFPS, m_pAveragePing, m_pMaxPing, m_pMinPing);
        Debug.Log(value);
        DCEvent.onEvent("report1", value);

        Dictionary<string, string> report = new Dictionary<string, string>();
        report.Add("AverFPS", m_pAverageFPS + string.Empty);
        report.Add("MaxFPS", m_pMaxFPS + string.Empty);
        report.Add("MinFPS", m_pMinFPS + string.Empty);
        report.Add("AverPing", m_pAveragePing + string.Empty);
        report.Add("MaxPing", m_pMaxPing + string.Empty);
        report.Add("MinPing", m_pMinPing + string.Empty);
        DCEvent.onEvent("report2", report);
    }


    public static void SetPing(float lastTime)
    {
        // Only stores the value; OnPing adds it once per frame, so a ping that is set once counts
        // in every frame until it is replaced or cleared.
        m_pEveryPing = lastTime;
    }

    public void OnPing()
    {
        m_pPingIndex++;

        float delay = m_pEveryPing;
        m_pPingSum += delay;

        // A zero max and min mean no sample yet, so the first value seeds both; all values are
        // rounded to three decimals.
        if (0 == m_pMaxPing && 0 == m_pMinPing)
        {
            m_pMaxPing = (float)System.Math.Round(delay, 3);
            m_pMinPing = (float)System.Math.Round(delay, 3);
        }
        else
        {
            m_pMaxPing = (float)System.Math.Round(Mathf.Max(m_pMaxPing, delay), 3);
            m_pMinPing = (float)System.Math.Round(Mathf.Min(m_pMinPing, delay), 3);
        }
    }

    private void OnFPS()
    {
        m_pFrameCount++;

        //当前记录的时间
        long current = TickToMilliSec(DateTime.Now.Ticks);
        if (m_pLastFrameTime == 0)
        {
            //设置最开始的时间
            m_pLastFrameTime = TickToMilliSec(DateTime.Now.Ticks);
        }

        if (current - m_pLastFrameTime >= 1000)
        {
            //得到这次的FPS
            long fpsTemp = (long)(m_pFrameCount * 1.0f / ((current - m_pLastFrameTime) / 1000.0f));
            if (0 == m_pMaxFPS && 0 == m_pMinFPS)
            {
                m_pMaxFPS = fpsTemp;
                m_pMinFPS = fpsTemp;
            }
            else
            {
                m_pMaxFPS = (long)Mathf.Max(m_pMaxFPS, fpsTemp);
                m_pMinFPS = (long)Mathf.Min(m_pMinFPS, fpsTemp);
            }
            //把每次的FPS相加
            m_pFpsSum += fpsTemp;
            m_pFpsIndex++;

            m_pFrameCount = 0;//每次记录的帧数置为0
            m_pLastFrameTime = current;
        }
    }

    private static long TickToMilliSec(long tick)
    {
        // DateTime ticks are 100 ns, so 10,000 ticks make one millisecond; for example, 25,000
        // ticks give 2 ms.
        return tick / (10 * 1000);
    }

    void LateUpdate()
    {
        // Sampling runs only inside the window; the first frame past it sends the report instead
        // of sampling.
        if (Time.time - m_pWindowStartTime <= m_pLimitdTime)
        {
            OnFPS();
            OnPing();
        }
        else
        {
            //上报FPS,Ping
            m_pAverageFPS = m_pFpsSum / m_pFpsIndex;
            m_pAveragePing = (float)System.Math.Round(m_pPingSum / m_pPingIndex, 3);
            PrintAllValue();

            // The frame counter and interval start are kept, so an FPS interval can span two
            // windows; zeroing max and min re-arms the first-sample seeding in OnFPS and OnPing.
            m_pWindowStartTime = Time.time;

            m_pFpsIndex = 0;
            m_pFpsSum = 0;
            m_pMaxFPS = 0;
            m_pMinFPS = 0;
            m_pAverageFPS = 0;
            m_pMaxPing = 0;
            m_pMinPing = 0;
            m_pAveragePing = 0;
            m_pPingSum = 0;
            m_pPingIndex = 0;
            m_pEveryPing = 0;
        }
    }
}

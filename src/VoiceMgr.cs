using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;

/// <summary>
/// Battle voice chat: records the default microphone, gives the clip as bytes (16-bit PCM, GZip
/// compressed when m_bUseCompress is set) and plays such bytes back. It lives on its own object,
/// made on first use and kept across scenes.
/// </summary>
public class VoiceMgr : MonoBehaviour
{
    static VoiceMgr m_Instance;
    public static VoiceMgr instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject go = new GameObject("VoiceMgr");
                DontDestroyOnLoad(go);
                m_Instance = go.AddComponent<VoiceMgr>();
            }
            return m_Instance;
        }
    }

    public int m_RecordFrequency = 8000;
    public bool m_bUseCompress = false;

    AudioSource m_AudioSource;
    AudioClip m_Clip;
    int m_nRecordSamples;
    bool m_bRecording;
    Action m_OnRecordEnd;

    public void Init()
    {
        if (m_AudioSource == null)
        {
            m_AudioSource = gameObject.AddComponent<AudioSource>();
        }
    }

    /// <summary>
    /// Records at most seconds long; onEnd runs when the recording stops, by StopRecord or at the
    /// end of that time.
    /// </summary>
    public void StartRecord(int seconds, Action onEnd)
    {
        CancelInvoke("StopRecord");
        m_OnRecordEnd = onEnd;
        m_Clip = Microphone.Start(null, false, seconds, m_RecordFrequency);
        m_bRecording = true;
        Invoke("StopRecord", seconds);
    }

    public void StopRecord()
    {
        if (!m_bRecording)
        {
            return;
        }
        m_bRecording = false;
        CancelInvoke("StopRecord");
        // A recording that has filled its clip stops by itself and reports position 0.
        m_nRecordSamples = Microphone.IsRecording(null) ? Microphone.GetPosition(null) : m_Clip.samples;
        Microphone.End(null);
        if (m_OnRecordEnd != null)
        {
            m_OnRecordEnd();
        }
    }

    /// <summary>
    /// The last recording as little-endian 16-bit samples (the microphone records mono).
    /// </summary>
    public byte[] GetClipData()
    {
        float[] samples = new float[m_nRecordSamples];
        m_Clip.GetData(samples, 0);
        byte[] pcm = new byte[samples.Length * 2];
        for (int i = 0; i < samples.Length; i++)
        {
            short value = (short)(Mathf.Clamp(samples[i], -1f, 1f) * short.MaxValue);
            pcm[i * 2] = (byte)value;
            pcm[i * 2 + 1] = (byte)(value >> 8);
        }
        if (!m_bUseCompress)
        {
            return pcm;
        }
        using (MemoryStream stream = new MemoryStream())
        {
            using (GZipStream zip = new GZipStream(stream, CompressionMode.Compress))
            {
                zip.Write(pcm, 0, pcm.Length);
            }
            return stream.ToArray();
        }
    }

    /// <summary>
    /// Plays bytes made by GetClipData (with the same m_bUseCompress and m_RecordFrequency).
    /// </summary>
    public void PlayClipData(byte[] data)
    {
        byte[] pcm = data;
        if (m_bUseCompress)
        {
            using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (MemoryStream stream = new MemoryStream())
            {
                zip.CopyTo(stream);
                pcm = stream.ToArray();
            }
        }
        float[] samples = new float[pcm.Length / 2];
        for (int i = 0; i < samples.Length; i++)
        {
            samples[i] = (short)(pcm[i * 2] | (pcm[i * 2 + 1] << 8)) / (float)short.MaxValue;
        }
        AudioClip clip = AudioClip.Create("voice", samples.Length, 1, m_RecordFrequency, false);
        clip.SetData(samples, 0);
        m_AudioSource.clip = clip;
        m_AudioSource.Play();
    }
}

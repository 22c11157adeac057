// Note: this script has to be on an always-enabled GameObject
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays background music, effect sounds and timed sound sequences.
/// </summary>
public class SoundMgr : MySingleton<SoundMgr>
{
	// Instance to sounds management
	private int m_soundID;
	/// <summary>
	/// Only PlayBgSound sets this, from the BgSound child. It stays null before then and after
	/// StopBgSound, and while null, pausing, resuming and SetBgVol have no effect on playback.
	/// </summary>
	private AudioSource bgSound;

	public const string SoundRootPath = "Assets/Sounds/";

	private AudioListener m_AudioListener;

	/// <summary>
	/// Clip cache keyed by full asset path. PlayEffectSoundPos and PreloadSoundClip fill it, and
	/// only ReleaseAllSoundList empties it.
	/// </summary>
	private Dictionary<string, AudioClip> m_AudioClipList = new Dictionary<string, AudioClip>();
	private Dictionary<int, AudioSource> m_AudioSouceList = new Dictionary<int, AudioSource>();
	public int m_currentPlaySoundId = -1;

	public string m_curBgSoundPath = string.Empty;

	/// <summary>
	/// Every sequence here advances in Update each frame. Finished ones are removed only when
	/// PlayProtoSound adds a new one.
	/// </summary>
	List<SequenceSound> m_SeqSoundList = new List<SequenceSound>();

	public bool IsEnableBgSound { get; set; }
	public bool IsEnableEffectSound { get; set; }

	private float m_fCurrEffectAudioVol = 1.0f;
	private float m_fCurrBgAudioVol = 1.0f;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update()
	{
		foreach(SequenceSound seqSound in m_SeqSoundList)
		{
			seqSound.UpdateSequence();
		}
	}

	public float GetEffectVol()
	{
		return m_fCurrEffectAudioVol;
	}

	public float GetBgVol()
	{
		return m_fCurrBgAudioVol;
	}
	
	/// <summary>
	/// The new volume applies only to effect sounds started afterwards; sources already playing
	/// keep theirs.
	/// </summary>
	public void SetEffectVol(float fValue)
	{
		m_fCurrEffectAudioVol = fValue;
	}
	
	public void SetBgVol(float fValue)
	{
		m_fCurrBgAudioVol = fValue;
		if(bgSound)
		{
			bgSound.volume = m_fCurrBgAudioVol;
		}
	}
	
	/// <summary>
	/// Call this before PlayBgSound, which needs a child named BgSound with an AudioSource. This
	/// method creates that child if it is missing and switches both sound kinds on.
	/// </summary>
	public void InitAudioListener(AudioListener pAudioListener)
	{
		IsEnableBgSound = true;
		IsEnableEffectSound = true;
	
		Transform bgSoundNode = transform.Find ("BgSound");

		if(bgSoundNode == null)
		{
			bgSoundNode = new GameObject("BgSound").transform;
			bgSoundNode.gameObject.AddComponent<AudioSource>();
		}

		bgSoundNode.parent = gameObject.transform;

		if (pAudioListener != null)
		{
			m_AudioListener = pAudioListener;
		}
		else
		{
			m_AudioListener = gameObject.GetComponent<AudioListener>();
			if (m_AudioListener == null)
			{
				gameObject.AddComponent<AudioListener>();
			}
		}
	}
	
	public void StopBgSound()
	{
		m_curBgSoundPath = string.Empty;
		if (bgSound != null)
		{
			bgSound.Stop();
			bgSound = null;
		}
	}
	
	public void PauseBgSound()
	{
		if (bgSound != null)
		{
			bgSound.Pause();
		}
	}
	
	public void ResumeBgSound()
	{
		if (bgSound != null)
		{
			if(!bgSound.isPlaying)
			{
				bgSound.Play();
			}
		}
	}
	
	public void EnableBgSound()
	{
		IsEnableBgSound = true;
		ResumeBgSound();
	}
	public void DisableBgSound()
	{
		IsEnableBgSound = false;
		PauseBgSound();
	}
	
	public void EnableEffectSound()
	{
		IsEnableEffectSound = true;
	}
	public void DisableEffectSound()
	{
		IsEnableEffectSound = false;
	}
	
	
	/// <summary>
	/// If the requested path is already current, the method returns early so the track does not
	/// restart. StopBgSound clears the path so the same track can be started again. While
	/// background sound is disabled, the request is dropped without recording the path.
	/// </summary>
	public void PlayBgSound(string soundPath, bool bLoop = true)
	{
		if (!IsEnableBgSound || m_curBgSoundPath.Equals(soundPath))
		{
			return;
		}
		
		m_curBgSoundPath = soundPath;

		GameObject pBgObj = gameObject.transform.FindChild("BgSound").gameObject;
		
		AudioClip clip = AssetMgr.instance.LoadRes(soundPath, typeof(AudioClip)) as AudioClip;

		bgSound = pBgObj.GetComponent<AudioSource>();
		
		if(bgSound.isPlaying)
		{
			bgSound.Stop();
		}
		
		bgSound.clip = clip;
		bgSound.loop = bLoop;
		bgSound.volume = m_fCurrBgAudioVol;
		bgSound.Play ();
	}

	public void PlayEffectSoundPos(string soundPath, Vector3 Pos)
	{
		if (!IsEnableEffectSound)
		{
			return;
		}
	
	    AudioClip clip = null;

	    if (m_AudioClipList.ContainsKey(soundPath))
	    {
	        clip = m_AudioClipList[soundPath];
	    }
	    else
	    {
	        // A failed load is cached too. Later calls for that path skip reloading and stop at
	        // the null check below.
	        clip = AssetMgr.instance.LoadRes(soundPath, typeof(AudioClip)) as AudioClip;
            m_AudioClipList.Add(soundPath, clip);
	    }

		if(clip == null)
		{
			Debug.LogError("[SoundMgr] PlayEffectSound Error soundPath : " + soundPath);
			return;
		}
		
		// Each call creates its own child GameObject and source, so effects can overlap.
		GameObject pAudioObj = new GameObject("EffectSound");
		AudioSource pAudioSource = pAudioObj.AddComponent<AudioSource>();
		pAudioObj.transform.parent = gameObject.transform;
		
		// Vector3.zero means a non-positional sound. Any other position makes the source fully 3D
		// at that point.
		if(Pos != Vector3.zero)
		{
			pAudioObj.transform.position = Pos;
			pAudioSource.spatialBlend = 1;
			pAudioSource.minDistance = 100.0f;
		}


		pAudioSource.clip = clip;
		pAudioSource.volume = m_fCurrEffectAudioVol;

	    if (!pAudioSource.isPlaying)
	    {
	        pAudioSource.Play();
	        // The object is destroyed after the clip's length, read from the cache entry filled
	        // above.
	        Destroy(pAudioObj, m_AudioClipList[soundPath].length);
	    }
	}
	
	public void PlayEffectSound(string soundPath)
	{
		PlayEffectSoundPos(soundPath, Vector3.zero);
	}


	public void PreloadSoundClip(string soundPath)
	{
		if(!m_AudioClipList.ContainsKey(soundPath))
		{
            AudioClip clip = AssetMgr.instance.LoadRes(soundPath, typeof(AudioClip)) as AudioClip;
			if(clip != null)
			{
				m_AudioClipList.Add(soundPath, clip);
			}
			else
			{
				Debug.LogError("[SoundMgr] PreloadSoundClip can not load sound, path : " + soundPath);
			}
		}
	}

	public void PreloadProtoSound(string protoSound)
	{
		// Uses the same format as SequenceSound.ParseProtoSound. Each path is prefixed with
		// SoundRootPath so the cache key matches the path PlayEffectSound later builds.
		string[] protoSoundList = protoSound.Split(',');
		for(int i = 0; i < protoSoundList.Length; ++i )
		{
			string[] protoSoundInfo = protoSoundList[i].Split('|');
			if(protoSoundInfo.Length > 0)
			{
				PreloadSoundClip(SoundRootPath + protoSoundInfo[0]);
			}
		}
	}

	public void ReleaseAllSoundList()
	{
        if (m_AudioClipList != null)
        {
            m_AudioClipList.Clear();
        }
	}

	public void PlayProtoSound(string protoSound)
	{
		// The loop runs backward so that RemoveAt does not skip elements.
		for(int i = m_SeqSoundList.Count - 1; i >= 0 ; i--)
		{
			if(m_SeqSoundList[i].IsEmpty())
			{
				m_SeqSoundList.RemoveAt(i);
			}
		}
		
		// Each call adds an independent sequence, so several can play at once.
		SequenceSound seqSound = new SequenceSound();
		m_SeqSoundList.Add(seqSound);
		seqSound.ParseProtoSound(protoSound);
	}
}

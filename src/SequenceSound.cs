/*
 * Parses a string of sound paths with delays into a queue, then plays the sounds through SoundMgr
 * as UpdateSequence is called each frame. Delays count from the start of the sequence, not from
 * the previous sound, because elapsedTime is never reset between entries. For example, "a|4,b|6"
 * plays a at 4 s and b at 6 s.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SequenceSound
{
	struct SoundObject
	{
		public string soundPath;
		public float delayDuration;
	}

	float elapsedTime = 0;
	/// <summary>
	/// A value of -1 means no entry has been parsed yet; the first valid entry's delay replaces it.
	/// </summary>
	float curDuration = -1;

	List<SoundObject> m_SeqSoundList = new List<SoundObject>();

	public void Reset()
	{
		elapsedTime = 0;
		curDuration = -1;
		m_SeqSoundList.Clear();
	}

	// protoSound配置示例：（音频路径|延迟播放时间），横线隔开音频路径和延迟播放时间，逗号隔开每个音频，比如：BasketballTraining/Sounds/BasketBallSoundAll/shootball|4,BasketballTraining/Sounds/BasketBallSoundAll/shootball|6
	public void ParseProtoSound(string protoSound)
	{
		Reset();
		string[] protoSoundList = protoSound.Split(',');
		for(int i = 0; i < protoSoundList.Length; ++i )
		{
			string[] protoSoundInfo = protoSoundList[i].Split('|');
			if(protoSoundInfo.Length > 0)
			{
				SoundObject soundObj;
				soundObj.soundPath = protoSoundInfo[0];
				if(string.IsNullOrEmpty(soundObj.soundPath))
				{
					Debug.LogError("SequenceSound::ParseProtoSound error, index : " + i + ", soundPath is empty, protoSound : "+protoSound);
					continue;
				}
				if(protoSoundInfo.Length == 2)
				{
					// If the delay fails to parse, TryParse leaves 0, so that sound plays on the
					// next update.
					float.TryParse(protoSoundInfo[1], out soundObj.delayDuration);
				}
				else
				{
					soundObj.delayDuration = 0;
				}
				if(curDuration == -1)
				{
					curDuration = soundObj.delayDuration;
				}
				m_SeqSoundList.Add(soundObj);
			}
		}
	}

	public void UpdateSequence()
	{
		if(m_SeqSoundList.Count > 0)
		{
			elapsedTime += Time.deltaTime;
			// At most one sound plays per call. For example, "a|1,b|1" plays a on one frame and b
			// on the next.
			if(elapsedTime >= curDuration)
			{
				SoundObject soundObj = m_SeqSoundList[0];
				if(m_SeqSoundList.Count > 1)
				{
					curDuration = m_SeqSoundList[1].delayDuration;
				}
				
				MySingleton<SoundMgr>.instance.PlayEffectSound("Assets/Sounds/" + soundObj.soundPath);
				
				m_SeqSoundList.RemoveAt(0);
			}
		}
	}

	public bool IsEmpty()
	{
		return m_SeqSoundList.Count <= 0;
	}
}

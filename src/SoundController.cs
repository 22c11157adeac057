/*
 * Plays one effect sound from Assets/Sounds/ through SoundMgr at Start. It plays immediately when
 * PlayDelayTime is 0, otherwise after that many seconds via Invoke.
 */
using UnityEngine;

public class SoundController : MonoBehaviour {

	public string SoundPath;

	public float PlayDelayTime;

	// Use this for initialization
	void Start () {
		if(PlayDelayTime == 0)
		{
			playSound();
		}
		else
		{
			Invoke("playSound", PlayDelayTime);
		}
	}

	void playSound()
	{
		MySingleton<SoundMgr>.instance.PlayEffectSound ("Assets/Sounds/" + SoundPath);
	}
}

/*
 * Plays the sound effects through MasterAudio at the effects volume, 0 to 100; at 0 nothing is
 * played. In Awake it applies the saved effects volume.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class SFXManager : DGSingleton<SFXManager>
{
	private int volume = 100;

	public override void Awake()
	{
		base.Awake();

		SetVolumn(DGSingleton<GameData>.Instance.SoundFxVolumn);
	}

	public void PlayEffect(string name, float delay = 0f)
	{
		if (volume > 0)
		{
			MasterAudio.PlaySoundAndForget(name, volume / 100f, null, delay);
		}
	}

	public void PlayEffectLoops(string name, int count, float interval, float delay)
	{
		for (int i = 0; i < count; i++)
		{
			PlayEffect(name, delay + interval * i);
		}
	}

	public void PlayButtonEffect()
	{
		PlayEffect("Button");
	}

	public void SetVolumn(int value)
	{
		volume = value;
	}
}

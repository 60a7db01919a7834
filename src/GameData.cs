/*
 * Keeps the game's shared state in one singleton. The screen, stage, board and play counters live
 * only in memory, and launchTime is stamped in UTC at Awake. Volume, notification and ad-free
 * settings are stored in PlayerPrefs behind properties. The volume setters also pass the value to
 * the music and effects managers, so one assignment both saves and applies it.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using I2.Loc;
using DG.Tweening;

public class GameData : DGSingleton<GameData>
{
	public enum GameScreen
	{
		Splash,
		Door,
		ClassicGame,
		Editor
	}

	public GameScreen currentScreen;

	public User user = new User();

	public int stage = 0;
	public Stage currentStageData;
	public Board board;
	public PlayData playData;
	
    public int adPlayCount = 0;
	public int playCount = 0;
	public bool isLevelUp = false;
	public bool isAdsShown = false;
	public DateTime launchTime;

	public GameData()
	{
		
	}

	#region INIT

	public override void Awake()
	{
		base.Awake();

		launchTime = DateTime.UtcNow;
	}

    #endregion

	#region PREFs

	public int BgmVolumn
	{
		get 
		{
			return PlayerPrefs.GetInt("BgmVolumn", 100);
		}
		set
		{
			PlayerPrefs.SetInt("BgmVolumn", value);
			DGSingleton<MusicManager>.Instance.SetVolumn(value);
		}
	}

	public int SoundFxVolumn
	{
		get 
		{
			return PlayerPrefs.GetInt("SoundFxVolumn", 100);
		}

		set
		{
			PlayerPrefs.SetInt("SoundFxVolumn", value);
			DGSingleton<SFXManager>.Instance.SetVolumn(value);
		}
	}

	public bool IsNotificationOn
	{
		get
		{
			return PlayerPrefs.GetInt("isNotificationOn", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("isNotificationOn", value ? 1 : 0);
		}
	}

	public bool IsAdsFree
	{
		get
		{
			// Only a stored 123 reads as true; the 18 the setter writes for false, an absent key
			// (default 0) and any other value all read as false.
			return PlayerPrefs.GetInt("AdsFree", 0) == 123;
		}
		set
		{
			if (value)
				PlayerPrefs.SetInt("AdsFree", 123);
			else
				PlayerPrefs.SetInt("AdsFree", 18);
			
			PlayerPrefs.Save();
		}
	}

	#endregion
}

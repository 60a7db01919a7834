/*
 * Player profile whose level and item counts live in PlayerPrefs. Getters read PlayerPrefs with
 * defaults, and setters write through to PlayerPrefs and the remote user properties while also
 * updating the serialized fields. Init copies the stored values into the fields, and Flush writes
 * the fields back.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class User
{
    public Dictionary<int, int> scores = new Dictionary<int, int>();

    [SerializeField]
    private int level = 1;
    [SerializeField]
    private int gemCount = 100;
    [SerializeField]
    private int hammerCount = 3;
    [SerializeField]
    private int refreshCount = 3;

    /// <summary>
    /// Run this before Flush; otherwise Flush writes the field defaults of 1, 100, 3 and 3 over the
    /// saved progress.
    /// </summary>
    public void Init()
    {
        level = Level;
        gemCount = GemCount;
        hammerCount = HammerCount;
        refreshCount = RefreshCount;
    }

    public int Level
    {
        get
        {
            // Getters never read the backing field, so a value changed only in the field is not
            // seen here until Flush saves it.
            return PlayerPrefs.GetInt(Define.LEVEL, 1);
        }
        set
        {
            level = value;
			PlayerPrefs.SetInt(Define.LEVEL, value);
			DGSingleton<FirebaseManager>.Instance.SetLevel(value);
        }
    }

    public int GemCount
    {
        get
        {
            return PlayerPrefs.GetInt(Define.GEM_COUNT, 100);
        }
        set
        {
            gemCount = value;
            PlayerPrefs.SetInt(Define.GEM_COUNT, value);
			DGSingleton<FirebaseManager>.Instance.SetGemCount(value);
		}
    }

    public int HammerCount
    {
        get
        {
            return PlayerPrefs.GetInt(Define.HAMMER_COUNT, 3);
        }
        set
        {
            hammerCount = value;
            PlayerPrefs.SetInt(Define.HAMMER_COUNT, value);
			DGSingleton<FirebaseManager>.Instance.SetHammerCount(value);
		}
    }

    public int RefreshCount
    {
        get
        {
            return PlayerPrefs.GetInt(Define.REFRESH_COUNT, 3);
        }
        set
        {
            refreshCount = value;
            PlayerPrefs.SetInt(Define.REFRESH_COUNT, value);
			DGSingleton<FirebaseManager>.Instance.SetRefreshCount(value);
		}
    }

    public void Flush()
    {
        PlayerPrefs.SetInt(Define.LEVEL, level);
        PlayerPrefs.SetInt(Define.GEM_COUNT, gemCount);
        PlayerPrefs.SetInt(Define.HAMMER_COUNT, hammerCount);
        PlayerPrefs.SetInt(Define.REFRESH_COUNT, refreshCount);
    }
}

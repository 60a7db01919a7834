/*
 * Keeps one background-music AudioSource and wraps its play, stop, pause and resume calls. In
 * Awake it applies the saved BGM volume, on a 0 to 100 scale.
 */
using UnityEngine;

public class MusicManager : DGSingleton<MusicManager> {

    public AudioSource audioSource;

	public override void Awake ()
	{
        base.Awake();

        SetVolumn(DGSingleton<GameData>.Instance.BgmVolumn);
	}

    public void Play()
    {
        audioSource.Play();
    }

    public void Stop()
    {
        audioSource.Stop();
    }

    public void Pause()
    {
        audioSource.Pause();
    }

    public void Resume()
    {
        audioSource.UnPause();
    }

	public void SetVolumn(int value)
	{
		// Maps 0 to 100 onto AudioSource's 0 to 1, so 50 gives 0.5.
		audioSource.volume = value * 0.01f;
	}

}

/*
 * Runs a loading overlay and fading scene changes from one singleton. Show and Hide toggle the
 * indicator object. FadeScene hides every tip, then a coroutine may show one random tip, waits,
 * fades a CanvasGroup to opaque, loads the scene and fades back out. The canvas camera is set to
 * Camera.main on enable and after each fade-out, so it follows the camera of the newly loaded
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class Indicator : DGSingleton<Indicator>
{
	public Canvas 		canvas;
	public GameObject 	indicator;
	public Image 		imgBlack;
	public CanvasGroup 	cgFade;
	public List<GameObject> tips;

    public override void Awake()
    {
        base.Awake();
		
		Hide();
    }

	void OnEnable()
	{
		if (canvas != null)
            canvas.worldCamera = Camera.main;
	}

	public void Show(bool black = true)
	{
		if (indicator != null)
		{
			indicator.SetActive(true);
			imgBlack.enabled = black;
			imgBlack.color = new Color32(0, 0, 0, 50);
		}
	}

	public void Hide()
	{
		if (indicator != null)
		{
			indicator.SetActive(false);
		}
	}

	public void FadeScene(string sceneName, float delay = 0f, bool showTip = false)
	{
		for (int i = 0; i < tips.Count; i++)
			tips[i].SetActive(false);

		StartCoroutine(_fadeScene(sceneName, delay, showTip));
	}

	IEnumerator _fadeScene(string sceneName, float delay, bool showTip)
	{
		// Integer Random.Range excludes its upper bound, so with 4 tips the index runs from 0 to
		// 3.
		if (showTip)
			tips[UnityEngine.Random.Range(0, tips.Count)].SetActive(true);
		
		yield return new WaitForSeconds(delay);

		cgFade.gameObject.SetActive(true);
		cgFade.alpha = 0;
		var t = cgFade.DOFade(1, 0.5f);
		yield return t.WaitForCompletion();

		if (showTip)
			yield return new WaitForSeconds(1.2f);

		SceneManager.LoadScene(sceneName);

		cgFade.DOFade(0, 0.5f).OnComplete(() =>
		{
			cgFade.gameObject.SetActive(false);

			if (canvas != null)
				canvas.worldCamera = Camera.main;
		});
	}

	public bool IsActive()
	{
		return indicator.activeSelf;
	}
}

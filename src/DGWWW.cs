/*
 * Posts forms to the game server and hands the finished request to a callback. A request that
 * fails, or is not done after the timeout in seconds of game time, is logged and called back with
 * null.
 */
using System;
using System.Collections;
using UnityEngine;

public class DGWWW : DGSingleton<DGWWW>
{
	public void POST(string url, WWWForm form, Action<WWW> callback, float timeout)
	{
		StartCoroutine(_post(url, form, callback, timeout));
	}

	private IEnumerator _post(string url, WWWForm form, Action<WWW> callback, float timeout)
	{
		WWW www = new WWW(url, form);
		float startTime = Time.time;

		while (!www.isDone && Time.time - startTime < timeout)
		{
			yield return null;
		}

		if (!www.isDone)
		{
			Debug.Log(string.Format("DGWWW timeout: {0}", url));
			callback(null);
		}
		else if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(string.Format("DGWWW error: {0} {1}", url, www.error));
			callback(null);
		}
		else
		{
			callback(www);
		}
	}
}

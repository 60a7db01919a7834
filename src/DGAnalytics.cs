/*
 * Sends player analytics to the game server as encrypted JSON form posts. On start it reports the
 * launch with device and locale details. A successful reply supplies a numeric user id, which is
 * stored and also set as the Crashlytics user identifier. The level, credit and item reporters all
 * need that id and return without posting until it is positive, so calls made before the launch
 * reply arrives are dropped. Replies to those reporters are ignored.
 */
using UnityEngine;
using Fabric.Crashlytics;

public class DGAnalytics : DGSingleton<DGAnalytics>
{
	/// <summary>
	/// Stays zero until a launch reply succeeds, and gates every other report.
	/// </summary>
	private int userId;

	private void Start ()
	{
		LogLaunch ();
	}

	private void LogLaunch ()
	{
		string 	url = string.Format("{0}{1}", Define.ServerUrl, "/analytics/log_launch");

		JSONObject param = new JSONObject (JSONObject.Type.OBJECT);
		param.AddField ("level", DGSingleton<GameData>.Instance.user.Level);
		param.AddField ("country", DGSingleton<DGNative>.Instance.UserLocaleCountryCode);
		// Hyphens are stripped and the text lowercased, so an id like A1-B2 is sent as a1b2.
		param.AddField ("device_id", SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty).ToLower());
		param.AddField ("device_model", SystemInfo.deviceModel);
		param.AddField ("platform", "Google");
		param.AddField ("device_os", SystemInfo.operatingSystem);
		param.AddField ("os_version", DGSingleton<DGNative>.Instance.OSVersion);
		param.AddField ("language", Application.systemLanguage.ToString());
		param.AddField ("bundle_id", Application.identifier);
		param.AddField ("app_version", Application.version);

		WWWForm form = new WWWForm ();
		// The whole JSON is printed compactly and encrypted into a single params field, the same
		// shape every report uses.
		form.AddField ("params", DGCipher.EncryptParam (param.Print (false)));

		DGSingleton<DGWWW>.Instance.POST (url, form, (WWW response) => {
			if (response != null) {
				JSONObject json = new JSONObject(response.text);
				// Only a reply whose result_packet status is zero and that also carries userId
				// sets the id; any other reply leaves the later reports disabled.
				if (json != null && json.HasField ("result_packet") && json ["result_packet"] ["status"].n == 0 && json.HasField ("userId")) {
					userId = (int)json["userId"].n;
					Crashlytics.SetUserIdentifier (userId.ToString ());
				}
			}
		}, 10f);
	}

	public void LogLevel (int level, int moveLeft, bool isCleared)
	{
		if (userId <= 0) {
			return;
		}

		string 	url = string.Format("{0}{1}", Define.ServerUrl, "/analytics/log_level");

		JSONObject param = new JSONObject (JSONObject.Type.OBJECT);
		param.AddField ("userId", userId);
		param.AddField ("level", level);
		param.AddField ("moveLeft", moveLeft);
		param.AddField ("isCleared", isCleared);

		WWWForm form = new WWWForm ();
		form.AddField ("params", DGCipher.EncryptParam (param.Print (false)));

		// The empty callback discards the server's reply.
		DGSingleton<DGWWW>.Instance.POST (url, form, (WWW response) => {
		}, 10f);
	}

	public void LogSpentCredits(int level, string item, int credit)
	{
		if (userId <= 0) {
			return;
		}

		string 	url = string.Format("{0}{1}", Define.ServerUrl, "/analytics/log_spent_credit");

		JSONObject param = new JSONObject (JSONObject.Type.OBJECT);
		param.AddField ("userId", userId);
		param.AddField ("level", level);
		param.AddField ("item", item);
		param.AddField ("credit", credit);

		WWWForm form = new WWWForm ();
		form.AddField ("params", DGCipher.EncryptParam (param.Print (false)));

		DGSingleton<DGWWW>.Instance.POST (url, form, (WWW response) => {
		}, 10f);
	}

	public void LogConsumeItem(int level, string item)
	{
		if (userId <= 0) {
			return;
		}

		string 	url = string.Format("{0}{1}", Define.ServerUrl, "/analytics/log_consume_item");

		JSONObject param = new JSONObject (JSONObject.Type.OBJECT);
		param.AddField ("userId", userId);
		param.AddField ("level", level);
		param.AddField ("item", item);

		WWWForm form = new WWWForm ();
		form.AddField ("params", DGCipher.EncryptParam (param.Print (false)));

		DGSingleton<DGWWW>.Instance.POST (url, form, (WWW response) => {
		}, 10f);
	}
}

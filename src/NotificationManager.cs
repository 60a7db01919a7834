/*
 * Sets up push and local reminders once the object starts. OneSignal is initialised with in-focus
 * display, auto prompt, sound and vibration off, and push registration runs only when the network
 * is reachable. When OneSignal reports ids, the id is saved and sent encrypted to the game server,
 * and a status of 0 in the reply turns GameData's IsNotificationOn on. Pending Android local
 * notifications are cancelled and four new ones are queued.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.SimpleAndroidNotifications;
using I2.Loc;

public class NotificationManager : DGSingleton<NotificationManager>
{
	void Start()
	{
		OneSignal.StartInit(Define.OneSignalID, Define.GoogleProjectID).
		InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None).
		Settings(new Dictionary<string, bool>() { { "kOSSettingsAutoPrompt", false } }).
		EndInit();

		OneSignal.EnableSound(false);
		OneSignal.EnableVibrate(false);

		RegisterForPushNotifications();

		// SimpleAndroidNotifications
		ClearAllNotifications();
		// Pending reminders were just cancelled, so each launch leaves one set of four, at 1, 3, 7
		// and 30 days from now.
		ScheduleLocalNotification(TimeSpan.FromDays(1));
		ScheduleLocalNotification(TimeSpan.FromDays(3));
		ScheduleLocalNotification(TimeSpan.FromDays(7));
		ScheduleLocalNotification(TimeSpan.FromDays(30));
	}

	public void RegisterForPushNotifications()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			Debug.Log("RegisterForPushNotifications()");
			// 푸시 등록
			OneSignal.RegisterForPushNotifications();
			OneSignal.IdsAvailable(OnIdsAvailable);
		}
	}

	public void OnIdsAvailable(string oneSignalId, string pushToken)
	{
		OneSignal.ClearOneSignalNotifications();
		
		if (!string.IsNullOrEmpty(oneSignalId))
		{
			// one-signal-id 저장
			PlayerPrefs.SetString("one_signal_id", oneSignalId);

			string url = string.Format("{0}{1}", Define.ServerUrl, "/user/register_remote_notification_token");

			JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
			json.AddField("one_signal_id", oneSignalId);
			json.AddField("device_id", SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty).ToLower());
			json.AddField("token", pushToken);
			json.AddField("bundle_id", Application.identifier);
			json.AddField("device_os", SystemInfo.operatingSystem);

			WWWForm form = new WWWForm();
			form.AddField("params", DGCipher.EncryptParam(json.Print(false)));

			DGSingleton<DGWWW>.Instance.POST(url, form, (response) =>
			{
				if (response != null)
				{
					JSONObject result = new JSONObject(response.text);
					if (result != null && result.HasField("result_packet"))
					{
						if (result["result_packet"]["status"].n == 0)
						{
							GameData.Instance.IsNotificationOn = true;
						}
					}
				}
			}, 10f);
		}
	}

	// SimpleAndoridNotifications
	public void ScheduleLocalNotification(TimeSpan delay)
	{
		// Range(0, 10000) % 3 gives 0 to 2, so the term is Push_1, Push_2 or Push_3; for example,
		// 9998 % 3 = 2 picks Push_3.
		var str = I2.Loc.LocalizationManager.GetTermTranslation(string.Format("Push_{0}", (UnityEngine.Random.Range(0, 10000) % 3) + 1));
		Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(delay, Define.GameTitle, str, Color.white, NotificationIcon.Crown, true);
	}
	public void ClearAllNotifications()
	{
		Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
	}
}

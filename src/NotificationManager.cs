/*
 * On start, sets up OneSignal push with in-focus display, sound, vibration and the auto-prompt
 * turned off. It then registers for push when online, cancels local notifications and schedules
 * six new local reminders. When OneSignal reports ids, the id is saved to PlayerPrefs and sent,
 * encrypted with device details, to the game server. A reply status of 0 marks notifications as on
 * in GameData.
 */
using System;
using Assets.SimpleAndroidNotifications;
using UnityEngine;

public class NotificationManager : DGSingleton<NotificationManager>
{

    void Start () {
	    
        OneSignal.StartInit(Define.OneSignalID, Define.GoogleProjectID)
            .InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None)
            .Settings(new System.Collections.Generic.Dictionary<string, bool>()
            {
                { "kOSSettingsAutoPrompt", false }
            })
            .EndInit();
    
		OneSignal.EnableSound(false);
		OneSignal.EnableVibrate(false);
		RegisterForPushNotifications();
		// Cancelling before scheduling means each launch drops earlier reminders instead of
		// stacking six more.
		ClearAllNotifications();
		
		var messages = new System.Collections.Generic.List<string>
		{
			"It's time for Play Pop Star World!",
			"Come back and Solve a round of Puzzle today!",
			"We miss you! Come back to the game!",
		};
		
		// Each reminder draws its own message. Integer Random.Range excludes the upper bound, so
		// the index runs from 0 to Count-1.
		ScheduleLocalNotification(TimeSpan.FromDays(3), messages[UnityEngine.Random.Range(0, messages.Count)]);
		ScheduleLocalNotification(TimeSpan.FromDays(5), messages[UnityEngine.Random.Range(0, messages.Count)]);
		ScheduleLocalNotification(TimeSpan.FromDays(7), messages[UnityEngine.Random.Range(0, messages.Count)]);
		ScheduleLocalNotification(TimeSpan.FromDays(14), messages[UnityEngine.Random.Range(0, messages.Count)]);
		ScheduleLocalNotification(TimeSpan.FromDays(21), messages[UnityEngine.Random.Range(0, messages.Count)]);
		ScheduleLocalNotification(TimeSpan.FromDays(28), messages[UnityEngine.Random.Range(0, messages.Count)]);
    }

    public void RegisterForPushNotifications()
    {
        // An offline device skips registration, and nothing in this class tries again.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Debug.Log("RegisterForPushNotifications()");
            OneSignal.RegisterForPushNotifications();
            OneSignal.IdsAvailable(OnIdsAvailable);
        }
    }
    
    public void OnIdsAvailable(string oneSignalId, string pushToken)
    {
        // OneSignal notifications are cleared even when no id arrived.
        OneSignal.ClearOneSignalNotifications();
        
        if (string.IsNullOrEmpty(oneSignalId))
        {
            return;
        }
        
        PlayerPrefs.SetString("one_signal_id", oneSignalId);

        var url = string.Format("{0}{1}", Define.ServerUrl, "/user/register_remote_notification_token");
        var jobj = new JSONObject(JSONObject.Type.OBJECT);
        jobj.AddField("one_signal_id", oneSignalId);
        // The device id is sent lowercased with its hyphens removed.
        jobj.AddField("device_id", SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty).ToLower());
        jobj.AddField("token", pushToken);
        jobj.AddField("bundle_id", Application.identifier);
        jobj.AddField("device_os", SystemInfo.operatingSystem);

        var wwwForm = new WWWForm();
        // The JSON is printed compactly and encrypted into a single "params" form field.
        wwwForm.AddField("params", DGCipher.EncryptParam(jobj.Print(false)));

        DGSingleton<DGWWW>.Instance.POST(url, wwwForm, (response) =>
        {
            // Any reply other than result_packet status 0, including an empty one, leaves
            // IsNotificationOn unchanged.
            if (!string.IsNullOrEmpty(response))
            {
                JSONObject jsonResponse = new JSONObject(response, -2, false, false);
                if (jsonResponse != null && jsonResponse.HasField("result_packet") &&
                    jsonResponse["result_packet"]["status"].n == 0.0f)
                {
                    DGSingleton<GameData>.Instance.IsNotificationOn = true;
                }
            }
        }, 10);
    }
    
	public void ScheduleLocalNotification(TimeSpan delay, string message)
	{
		// Schedules one notification after the given delay, titled Define.GameTitle and shown with
		// the app icon.
		Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(delay, Define.GameTitle, message, Color.white, NotificationIcon.Diamond, true);
	}

	public void ClearAllNotifications()
	{
		Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
	}
}

// Stand-in for the OneSignal push SDK: init is recorded; the ids of this device come at once.
using System;
using System.Collections.Generic;
using UnityEngine;

public class OneSignal
{
	public enum OSInFocusDisplayOption { None, InAppAlert, Notification }
	public delegate void IdsAvailableCallback(string playerID, string pushToken);

	public static readonly string playerId = Guid.NewGuid().ToString(), pushToken = Guid.NewGuid().ToString("N");
	public static string appId;
	public static OSInFocusDisplayOption inFocusDisplaying;
	public static Dictionary<string, bool> settings;
	public static bool initialized, soundEnabled, vibrateEnabled, registered;
	public static int clearCount;

	static OneSignal() { Host.Resetting += Clear; Clear(); }

	static void Clear()
	{
		appId = null;
		settings = null;
		inFocusDisplaying = OSInFocusDisplayOption.InAppAlert;
		initialized = registered = false;
		soundEnabled = vibrateEnabled = true;
		clearCount = 0;
	}

	/// <summary>
	/// googleProjectNumber is ignored here.
	/// </summary>
	public static Builder StartInit(string appId, string googleProjectNumber)
	{
		OneSignal.appId = appId;
		return new Builder();
	}

	public class Builder
	{
		public Builder InFocusDisplaying(OSInFocusDisplayOption option) { inFocusDisplaying = option; return this; }
		public Builder Settings(Dictionary<string, bool> s) { settings = s; return this; }
		/// <summary>
		/// EndInit only sets a flag, while the real SDK starts its native initialization here.
		/// </summary>
		public void EndInit() => initialized = true;
	}

	public static void EnableSound(bool enable) => soundEnabled = enable;
	public static void EnableVibrate(bool enable) => vibrateEnabled = enable;
	public static void RegisterForPushNotifications() => registered = true;
	public static void IdsAvailable(IdsAvailableCallback callback) => callback?.Invoke(playerId, pushToken);
	public static void ClearOneSignalNotifications() => clearCount++;
}

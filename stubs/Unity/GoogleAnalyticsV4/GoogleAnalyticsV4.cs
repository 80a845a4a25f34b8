// Stand-in for Google Analytics for Unity (GoogleAnalyticsV4): records events and screens.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4
{
	static readonly GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();
	/// Each event as {category, action, label}.
	public static readonly List<string[]> events = new List<string[]>();
	public static readonly List<string> screens = new List<string>();

	static GoogleAnalyticsV4() { Host.Resetting += () => { events.Clear(); screens.Clear(); }; }

	public static GoogleAnalyticsV4 getInstance() => instance;
	public void LogEvent(string category, string action, string label, long value) => events.Add(new[] { category, action, label });
	public void LogScreen(string title) => screens.Add(title);
}

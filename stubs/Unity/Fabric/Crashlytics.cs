// Stand-in for Fabric Crashlytics: records the user id that crash reports would carry.
using UnityEngine;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		public static string userIdentifier;

		static Crashlytics() { Host.Resetting += () => userIdentifier = null; }

		public static void SetUserIdentifier(string identifier) => userIdentifier = identifier;
	}
}

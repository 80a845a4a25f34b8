// Stand-in for Unity's Android Java bridge: answers only the banner-height calls that the game makes.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string name;

		public AndroidJavaObject(string className) { name = className; }

		public T GetStatic<T>(string field) => (T)(object)new AndroidJavaObject(name + "." + field);

		// A 50 dp banner at the screen's density.
		public T Call<T>(string method, params object[] args) =>
			name == "com.google.android.gms.ads.AdSize.BANNER" && method == "getHeightInPixels"
				? (T)(object)(int)(50 * Screen.dpi / 160)
				: throw new NotSupportedException(name + "." + method);

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

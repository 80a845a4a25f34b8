// Stand-in for Unity's platform services: Time, Debug, PlayerPrefs, Resources, JsonUtility,
// Application, Screen, SystemInfo, Input, RemoteSettings, WWW and SceneManager. The clock is
// simulated; nothing waits on the wall clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		internal static int frame;
		public static float timeScale = 1f;

		/// <summary>
		/// Time.time ignores timeScale here, though Unity's Time.time is scaled; only deltaTime
		/// follows timeScale.
		/// </summary>
		public static float time { get { return frame / 60f; } }

		public static float unscaledTime { get { return frame / 60f; } }

		public static float deltaTime { get { return timeScale / 60f; } }

		public static float unscaledDeltaTime { get { return 1 / 60f; } }
	}

	public static class Debug
	{
		public static bool echo;

		/// <summary>
		/// Nothing is printed unless echo is set, and warnings and errors take the same path, while
		/// Unity always logs all three.
		/// </summary>
		public static void Log(object message) { if (echo) Console.Error.WriteLine(message); }

		public static void LogWarning(object message) { Log(message); }

		public static void LogError(object message) { Log(message); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string file;

		/// <summary>Keeps the prefs in this JSON file, as a device keeps them; tests use none.</summary>
		public static void UseFile(string path)
		{
			file = path;
			values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : new Dictionary<string, object>();
		}

		internal static void Reset()
		{
			values.Clear();
			file = null;
		}

		public static int GetInt(string key, int defaultValue = 0) { return values.ContainsKey(key) ? Convert.ToInt32(values[key]) : defaultValue; }

		public static void SetInt(string key, int value) { values[key] = value; }

		public static void SetString(string key, string value) { values[key] = value; }

		public static void DeleteAll() { values.Clear(); }

		public static void Save()
		{
			if (file != null)
				File.WriteAllText(file, JsonConvert.SerializeObject(values));
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class Sprite : Object { }

	public class Material : Object
	{
		public Vector2 mainTextureOffset;
	}

	public class Texture2D : Object { }

	public class AudioClip : Object { }

	public static class Resources
	{
		/// <summary>Text assets are read from Resources/ in the build output; art is a blank placeholder.</summary>
		public static T Load<T>(string path) where T : Object
		{
			// Any type but TextAsset gives a fresh blank asset even where no such resource exists,
			// whereas Unity's Resources.Load returns null then.
			if (typeof(T) != typeof(TextAsset))
			{
				T asset = (T)Activator.CreateInstance(typeof(T));
				asset.name = Path.GetFileName(path);
				return asset;
			}
			string baseName = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string found = new[] { ".json", ".txt", "" }.Select(ext => baseName + ext).FirstOrDefault(File.Exists);
			return found == null ? null : (T)(Object)new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(found) };
		}
	}

	public static class JsonUtility
	{
		/// <summary>
		/// Newtonsoft also sets public properties and fills dictionaries, which Unity's JsonUtility
		/// skips, as it reads only serializable fields.
		/// </summary>
		public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
	}

	public enum RuntimePlatform { Android, IPhonePlayer }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage { English }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static bool isMobilePlatform = true;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate;
		public static string identifier = "com.ixrera.aos.popstar";
		public static string version = "1.0";
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested;

		public static void OpenURL(string url) { OpenedUrls.Add(url); }

		public static void Quit() { QuitRequested = true; }

		internal static void Reset()
		{
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			OpenedUrls.Clear();
			QuitRequested = false;
		}
	}

	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		public static Resolution currentResolution = new Resolution { width = 720, height = 1280 };
		public static float dpi = 320;

		public static void SetResolution(int width, int height, bool fullscreen) { currentResolution = new Resolution { width = width, height = height }; }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier = "5F2B9C1E-7A3D-4E8F-9B6A-1C2D3E4F5A6B";
		public static string deviceModel = "Stand-in Device";
		public static string operatingSystem = "Android OS 8.1.0 / API-27";
	}

	public enum KeyCode { None, Escape }

	public static class Input
	{
		internal static Dictionary<KeyCode, int> keys = new Dictionary<KeyCode, int>();
		public static bool multiTouchEnabled = true;

		/// <summary>The host injects a key release; GetKeyUp sees it during the next frame.</summary>
		public static void ReleaseKey(KeyCode key) { keys[key] = Time.frame + 1; }

		public static bool GetKeyUp(KeyCode key) { return keys.ContainsKey(key) && keys[key] == Time.frame; }
	}

	public static class RemoteSettings
	{
		public delegate void UpdatedEventHandler();

		public static event UpdatedEventHandler Updated;
		static Dictionary<string, object> values = new Dictionary<string, object>();

		/// <summary>Serves the keys of this JSON object (a file of the host's, or a test's own values).</summary>
		public static void Set(string json) { values = JsonConvert.DeserializeObject<Dictionary<string, object>>(json); }

		internal static void Reset()
		{
			values.Clear();
			Updated = null;
		}

		internal static void RaiseUpdated()
		{
			if (Updated != null)
				Host.Guard(() => Updated());
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static int GetInt(string key, int defaultValue = 0) { return HasKey(key) ? Convert.ToInt32(values[key]) : defaultValue; }

		public static bool GetBool(string key, bool defaultValue = false) { return HasKey(key) ? Convert.ToBoolean(values[key]) : defaultValue; }

		public static string GetString(string key, string defaultValue = "") { return HasKey(key) ? values[key].ToString() : defaultValue; }
	}

	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	/// <summary>Real HTTP through HttpClient; the request finishes in the constructor, as the clock is simulated.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string text;
		public string error;
		public byte[] bytes;
		public bool isDone = true;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			try
			{
				if (Application.internetReachability == NetworkReachability.NotReachable)
					throw new HttpRequestException("network not reachable");
				HttpResponseMessage response = form == null ? client.GetAsync(url).Result : client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
				bytes = response.Content.ReadAsByteArrayAsync().Result;
				text = System.Text.Encoding.UTF8.GetString(bytes);
				if (!response.IsSuccessStatusCode)
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.GetBaseException().Message;
				text = string.Empty;
			}
		}

		public Texture2D texture { get { return error == null && bytes != null && bytes.Length > 0 ? new Texture2D() : null; } }

		public override bool keepWaiting { get { return !isDone; } }

		public void Dispose() { }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Host.LoadScene(sceneName); }

		/// <summary>
		/// This loads synchronously and returns nothing, while Unity returns an AsyncOperation and
		/// loads over later frames.
		/// </summary>
		public static void LoadSceneAsync(string sceneName) { Host.LoadScene(sceneName); }
	}
}

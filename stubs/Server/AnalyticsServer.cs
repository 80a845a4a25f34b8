// Stand-in for the game's analytics server (loopback only): decrypts each request's params and keeps its data in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class AnalyticsServer : IDisposable
{
	// The same key and IV as the game's DGCipher.
	private static readonly byte[] Key = Encoding.UTF8.GetBytes("DGCipher-ParamKey-32bytes-000001");
	private static readonly byte[] IV = Encoding.UTF8.GetBytes("DGCipher-IV-0001");
	private const int PageSize = 20;

	/// <summary>Every request that was read, keyed by path (for tests). Lock it while reading.</summary>
	public Dictionary<string, List<JObject>> received = new Dictionary<string, List<JObject>>();

	private HttpListener listener;
	private Dictionary<string, int> deviceUsers = new Dictionary<string, int>();
	private Dictionary<int, string> names = new Dictionary<int, string>();
	private Dictionary<string, Dictionary<int, int>> bestScores = new Dictionary<string, Dictionary<int, int>>
	{
		{ "classic", new Dictionary<int, int>() },
		{ "item", new Dictionary<int, int>() },
	};

	/// <summary>Starts listening on 127.0.0.1 (port 0 picks a free one) and returns the base URL.</summary>
	public string Start(int port = 0)
	{
		if (port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		string url = "http://127.0.0.1:" + port;
		listener = new HttpListener();
		listener.Prefixes.Add(url + "/");
		listener.Start();
		Thread thread = new Thread(Serve);
		thread.IsBackground = true;
		thread.Start();
		return url;
	}

	public void Dispose()
	{
		if (listener != null)
		{
			listener.Close();
			listener = null;
		}
	}

	void Serve()
	{
		HttpListener l = listener;
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = l.GetContext();
			}
			catch (Exception)
			{
				return; // stopped
			}
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			JObject answer;
			lock (received)
			{
				answer = Handle(context.Request.Url.AbsolutePath, body);
			}
			byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
			try
			{
				context.Response.ContentType = "application/json; charset=utf-8";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
				// the client went away
			}
		}
	}

	JObject Handle(string path, string body)
	{
		JObject answer = new JObject();
		answer["result_packet"] = new JObject { { "status", 1 } };
		try
		{
			JObject req = JObject.Parse(Decrypt(HttpUtility.ParseQueryString(body)["params"]));
			switch (path)
			{
			case "/analytics/log_launch":
				string device = (string)req["device_id"];
				if (device == null)
					return answer;
				int userId;
				if (!deviceUsers.TryGetValue(device, out userId))
				{
					userId = deviceUsers.Count + 1;
					deviceUsers[device] = userId;
				}
				answer["userId"] = userId;
				break;
			case "/analytics/set_social_name":
				names[(int)req["userId"]] = (string)req["name"];
				break;
			case "/analytics/log_classic_score":
			case "/analytics/log_item_score":
				Dictionary<int, int> scores = bestScores[path.Contains("item") ? "item" : "classic"];
				int id = (int)req["userId"], score = (int)req["score"], best;
				if (!scores.TryGetValue(id, out best) || score > best)
					scores[id] = score;
				break;
			case "/analytics/get_leaderboard":
				Leaderboard(req, answer);
				break;
			case "/analytics/log_level":
			case "/analytics/log_spent_credit":
			case "/analytics/log_consume_item":
			case "/user/register_remote_notification_token":
				break;
			default:
				return answer;
			}
			if (!received.ContainsKey(path))
				received[path] = new List<JObject>();
			received[path].Add(req);
			answer["result_packet"]["status"] = 0;
		}
		catch (Exception)
		{
			// params missing, not decryptable or not the expected JSON
			answer = new JObject();
			answer["result_packet"] = new JObject { { "status", 1 } };
		}
		return answer;
	}

	void Leaderboard(JObject req, JObject answer)
	{
		Dictionary<int, int> scores = bestScores[(string)req["game_mode"]];
		int me = (int)req["userId"];
		int from = Math.Max(0, (int)req["range_from"]);
		List<int> ranking = scores.Keys.OrderByDescending(u => scores[u]).ThenBy(u => u).ToList();
		JArray page = new JArray();
		for (int i = from; i < ranking.Count && i < from + PageSize; i++)
			page.Add(Row(i + 1, ranking[i], scores[ranking[i]]));
		int myIndex = ranking.IndexOf(me);
		answer["leaderboard"] = page;
		answer["my_rank"] = myIndex < 0 ? Row(0, me, 0) : Row(myIndex + 1, me, scores[me]);
		answer["leaderboardMax"] = ranking.Count;
	}

	JObject Row(int rank, int userId, int score)
	{
		string name;
		if (!names.TryGetValue(userId, out name))
			name = "Player " + userId;
		return new JObject { { "rank", rank }, { "name", name }, { "score", score } };
	}

	static string Decrypt(string param)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = Key;
			aes.IV = IV;
			byte[] data = Convert.FromBase64String(param);
			return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
		}
	}
}

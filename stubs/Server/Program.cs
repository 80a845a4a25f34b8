// Stand-in for the game's analytics server (loopback only): `dotnet run --project stubs/Server -- --port N`.
using System;
using System.Threading;

public static class Program
{
	public static void Main(string[] args)
	{
		int port = 0;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--port")
				port = int.Parse(args[i + 1]);
		}
		AnalyticsServer server = new AnalyticsServer();
		Console.WriteLine(server.Start(port));
		Thread.Sleep(Timeout.Infinite);
	}
}

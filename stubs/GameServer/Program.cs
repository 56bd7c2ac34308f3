// Stands in for the game's web server: starts the in-memory GameServer on 127.0.0.1.
// Usage: GameServer [--port 5080] [--alert "text|url"] [--country SE]
using System;
using System.Threading;

public static class Program {
	public static void Main(string[] args) {
		int port = 5080;
		string alert = null, country = "SE";
		for(int i = 0; i + 1 < args.Length; i += 2) {
			if(args[i] == "--port") port = int.Parse(args[i + 1]);
			else if(args[i] == "--alert") alert = args[i + 1];
			else if(args[i] == "--country") country = args[i + 1];
			else { Console.Error.WriteLine("unknown argument " + args[i]); return; }
		}
		GameServer server = new GameServer(port, alert, country);
		server.Start();
		Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + server.Port + "/");
		Thread.Sleep(Timeout.Infinite);
	}
}

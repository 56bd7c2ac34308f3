// Stands in for the game's web server (API_General.asmx, API_SetFeedback.aspx and the country look-up at /json).
// Keeps everything in memory; answers on the path only (the engine's WWW stand-in swaps the host for this server's address).
// GET query and POST form (application/x-www-form-urlencoded) fields are both read.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

public class GameServer {
	class Entry { public string name, unique, country; public long points; }

	public int Port;
	public string Alert, Country;
	// What SetLevelStats, SendEmailAlert and API_SetFeedback.aspx received, by path name.
	public readonly Dictionary<string, List<Dictionary<string, string>>> Received = new Dictionary<string, List<Dictionary<string, string>>>();
	readonly Dictionary<string, Dictionary<string, Entry>> rankings = new Dictionary<string, Dictionary<string, Entry>>();
	readonly Dictionary<string, DateTime> lastInLobby = new Dictionary<string, DateTime>(), lastGameStarted = new Dictionary<string, DateTime>();
	readonly Dictionary<string, string> networkVersions = new Dictionary<string, string>();
	HttpListener listener;

	public GameServer(int port, string alert, string country) {
		Port = port; Alert = alert; Country = country;
	}

	public void Start() {
		if(Port == 0) {
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
		listener.Start();
		new Thread(Loop) { IsBackground = true }.Start();
	}

	public void Stop() {
		listener.Close();
	}

	void Loop() {
		while(true) {
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); } catch(Exception) { return; }
			NameValueCollection query = ctx.Request.QueryString;
			Dictionary<string, string> f = query.AllKeys.Where(k => k != null).ToDictionary(k => k, k => query[k]);
			if(ctx.Request.HasEntityBody) {
				string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
				NameValueCollection form = HttpUtility.ParseQueryString(body);
				foreach(string k in form.AllKeys) if(k != null) f[k] = form[k];
			}
			string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
			string name = path.Substring(path.LastIndexOf('/') + 1);
			string answer;
			lock(this) answer = Answer(name, f);
			Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + ctx.Request.HttpMethod + " " + path + " " + string.Join("&", f.Select(p => p.Key + "=" + p.Value)) + " -> " + (answer ?? "404"));
			byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "not found");
			ctx.Response.StatusCode = answer == null ? 404 : 200;
			ctx.Response.ContentType = name == "json" ? "application/json" : "text/plain; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
	}

	static string Get(Dictionary<string, string> f, string key) {
		return f.TryGetValue(key, out string v) && v != null ? v : "";
	}

	Dictionary<string, Entry> Ranking(string game) {
		if(!rankings.TryGetValue(game, out Dictionary<string, Entry> r)) rankings[game] = r = new Dictionary<string, Entry>();
		return r;
	}

	string Answer(string name, Dictionary<string, string> f) {
		string game = Get(f, "gameName");
		string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		switch(name) {
		case "SetHighScore": {
			// Every score is higher-is-better: time trial sends 10000 minus the race time in seconds.
			if(!long.TryParse(Get(f, "playerScore"), out long score)) return "ERROR";
			string unique = Get(f, "playerUniqueID");
			Dictionary<string, Entry> r = Ranking(game);
			if(!r.TryGetValue(unique, out Entry e)) r[unique] = e = new Entry { unique = unique, points = score };
			e.name = Get(f, "playerName");
			e.country = Get(f, "countryCode");
			if(score > e.points) e.points = score;
			return "OK";
		}
		case "SetRankDataAddative":
			foreach(string player in Get(f, "data").Split('|', StringSplitOptions.RemoveEmptyEntries)) {
				Dictionary<string, string> a = player.Split(';').Select(s => s.Split('=', 2)).Where(s => s.Length == 2).ToDictionary(s => s[0], s => s[1]);
				Dictionary<string, Entry> r = Ranking(game);
				string unique = Get(a, "playerUniqueID");
				if(!r.TryGetValue(unique, out Entry e)) r[unique] = e = new Entry { unique = unique };
				e.name = Get(a, "playerName");
				e.country = Get(a, "countryCode");
				e.points += long.TryParse(Get(a, "playerPoints"), out long p) ? p : 0;
			}
			return "OK";
		case "GetListFromRank": {
			int.TryParse(Get(f, "numberOfRecordsRequested"), out int count);
			List<string> list = Ranking(game).Values.OrderByDescending(e => e.points).Take(count).Select(e => "name=" + e.name + ";points=" + e.points + ";unique=" + e.unique + ";country=" + e.country).ToList();
			// The hall of fame needs more than two '|' parts; an empty ranking gives nothing to list.
			return list.Count == 0 ? "" : "|" + string.Join("|", list) + "|";
		}
		case "GetRank": {
			Dictionary<string, Entry> r = Ranking(game);
			int rank = r.TryGetValue(Get(f, "playerUniqueID"), out Entry e) ? 1 + r.Values.Count(o => o.points > e.points) : r.Count + 1;
			return "rank=" + rank + "|playerCount=" + r.Count;
		}
		case "SetPlayerInLobby":
			lastInLobby[game] = DateTime.Now;
			networkVersions[game] = Get(f, "networkVersion");
			return "OK";
		case "GetMultiplayerGameStatsNew":
			return "OK|networkVersion=" + (networkVersions.TryGetValue(game, out string nv) ? nv : "") + ";lastOnlineGameStarted=" + Time(lastGameStarted, game) + ";lastTimePlayerInLobby=" + Time(lastInLobby, game) + ";serverTime=" + now;
		case "GetAlertsUpdates":
			return Alert ?? "";
		case "SendEmailAlert":
			// Sent when a player starts hosting an online game.
			lastGameStarted[game] = DateTime.Now;
			return Store(name, f);
		case "SetLevelStats":
		case "API_SetFeedback.aspx":
			return Store(name, f);
		case "json":
			return "{\"countryCode\":\"" + Country + "\"}";
		}
		return null;
	}

	static string Time(Dictionary<string, DateTime> d, string game) {
		return (d.TryGetValue(game, out DateTime t) ? t : DateTime.MinValue).ToString("yyyy-MM-dd HH:mm:ss");
	}

	string Store(string name, Dictionary<string, string> f) {
		if(!Received.TryGetValue(name, out List<Dictionary<string, string>> l)) Received[name] = l = new List<Dictionary<string, string>>();
		l.Add(f);
		return "OK";
	}
}

// Stands in for the Photon cloud: a relay on 127.0.0.1 that matches players of one game version into rooms and
// passes their properties, RPCs, instantiations and streamed state to the others in the room.
// Protocol: one JSON array of strings per line. Client -> relay: hello version | me name props | joinrandom |
// create room maxPlayers | open 0/1 | ping x | sync | rpc viewID method args.. | ser viewID "" values.. |
// inst prefab viewID position rotation level. rpc/ser/inst go to the room's others with the sender's ID inserted
// after the kind; inst is kept (until its sender leaves) and sent again on "sync" after a level load.
// Relay -> client: connected | joined myID (id name props)* | joinfailed | createfailed | enter id name props | me id name props | leave id | pong x.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public static class Program {
	public static void Main(string[] args) {
		int port = 5055;
		for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--port") port = int.Parse(args[i + 1]);
		PhotonRelayServer server = new PhotonRelayServer(port);
		server.Start();
		Console.WriteLine("Photon relay listening on 127.0.0.1:" + server.Port);
		Thread.Sleep(Timeout.Infinite);
	}
}

public class PhotonRelayServer {
	class Client {
		public TcpClient tcp;
		public int id;
		public string version = "", name = "", props = "[]";
		public Room room;
	}

	class Room {
		public string name, version;
		public int max, nextId = 1;
		public bool open = true;
		public List<Client> players = new List<Client>();
		public List<string[]> instantiated = new List<string[]>();
	}

	TcpListener listener;
	readonly object gate = new object();
	readonly List<Client> clients = new List<Client>();
	readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();

	public PhotonRelayServer(int port) { listener = new TcpListener(IPAddress.Loopback, port); }

	public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

	public void Start() {
		listener.Start();
		new Thread(() => {
			try {
				while (true) {
					Client c = new Client { tcp = listener.AcceptTcpClient() };
					c.tcp.NoDelay = true;
					lock (gate) clients.Add(c);
					new Thread(() => Serve(c)) { IsBackground = true }.Start();
				}
			} catch (Exception) {}
		}) { IsBackground = true }.Start();
	}

	public void Stop() {
		listener.Stop();
		lock (gate) foreach (Client c in clients.ToArray()) c.tcp.Close();
	}

	void Serve(Client c) {
		try {
			StreamReader reader = new StreamReader(c.tcp.GetStream(), Encoding.UTF8);
			string line;
			while ((line = reader.ReadLine()) != null) {
				string[] m = JsonSerializer.Deserialize<string[]>(line);
				lock (gate) Handle(c, m);
			}
		} catch (Exception) {}
		lock (gate) {
			Leave(c);
			clients.Remove(c);
		}
		c.tcp.Close();
	}

	void Handle(Client c, string[] m) {
		Room r = c.room;
		switch (m[0]) {
		case "hello": c.version = m[1]; Send(c, "connected"); break;
		case "me":
			c.name = m[1];
			c.props = m[2];
			if (r != null) Others(c, "me", c.id.ToString(), c.name, c.props);
			break;
		case "joinrandom":
			Room found = null;
			foreach (Room x in rooms.Values) if (found == null && x != r && x.open && x.version == c.version && x.players.Count < x.max) found = x;
			if (found == null) Send(c, "joinfailed"); else Join(c, found);
			break;
		case "create":
			if (rooms.ContainsKey(m[1])) { Send(c, "createfailed"); break; }
			Join(c, rooms[m[1]] = new Room { name = m[1], version = c.version, max = int.Parse(m[2]) });
			break;
		case "open": if (r != null) r.open = m[1] == "1"; break;
		case "ping": Send(c, "pong", m[1]); break;
		case "sync":
			if (r != null) foreach (string[] x in r.instantiated) if (x[1] != c.id.ToString()) Send(c, x);
			break;
		case "rpc": case "ser": case "inst":
			if (r == null) break;
			string[] f = new string[m.Length + 1];
			f[0] = m[0];
			f[1] = c.id.ToString();
			Array.Copy(m, 1, f, 2, m.Length - 1);
			if (m[0] == "inst") r.instantiated.Add(f);
			Others(c, f);
			break;
		}
	}

	void Join(Client c, Room r) {
		Leave(c);
		c.id = r.nextId++;
		List<string> joined = new List<string> { "joined", c.id.ToString() };
		foreach (Client p in r.players) joined.AddRange(new[] { p.id.ToString(), p.name, p.props });
		r.players.Add(c);
		c.room = r;
		Send(c, joined.ToArray());
		Others(c, "enter", c.id.ToString(), c.name, c.props);
	}

	void Leave(Client c) {
		Room r = c.room;
		if (r == null) return;
		r.players.Remove(c);
		r.instantiated.RemoveAll(x => x[1] == c.id.ToString());
		foreach (Client p in r.players) Send(p, "leave", c.id.ToString());
		if (r.players.Count == 0) rooms.Remove(r.name);
		c.room = null;
	}

	void Others(Client c, params string[] m) {
		foreach (Client p in c.room.players) if (p != c) Send(p, m);
	}

	void Send(Client c, params string[] m) {
		byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(m) + "\n");
		try { c.tcp.GetStream().Write(bytes, 0, bytes.Length); } catch (Exception) {}
	}
}

// Stands in for Photon PUN (the multiplayer client): players, room, views, RPC attribute, stream and the
// Photon.MonoBehaviour base class, as the game's scripts use them. See PhotonNetwork.cs for the networking.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ExitGames.Client.Photon {
	public class Hashtable : System.Collections.Hashtable {}
}

namespace Photon {
	public class MonoBehaviour : UnityEngine.MonoBehaviour {
		// A behaviour without a view gets one, so scene objects need no setup for their RPCs.
		public PhotonView photonView { get {
			PhotonView v = GetComponent<PhotonView>();
			return v != null ? v : gameObject.AddComponent<PhotonView>();
		} }
	}
}

public class PunRPC : Attribute {}

public enum PhotonTargets { All, Others }

public enum PhotonLogLevel { ErrorsOnly, Informational }

public class RoomOptions {
	public int maxPlayers;
}

public class Room {
	bool isOpen = true;
	public bool open { get { return isOpen; } set { isOpen = value; PhotonNetwork.Send("open", value ? "1" : "0"); } }
}

public class PhotonPlayer {
	public int ID;
	string playerName = "";
	public ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();

	public PhotonPlayer(int id) { ID = id; }
	public bool isLocal { get { return this == PhotonNetwork.player; } }
	public string name { get { return playerName; } set { playerName = value ?? ""; if (isLocal) PhotonNetwork.SendMe(); } }

	// Merges the given properties (a null value removes its key); the local player's reach the others.
	public void SetCustomProperties(ExitGames.Client.Photon.Hashtable props) {
		foreach (System.Collections.DictionaryEntry e in props) {
			if (e.Value == null) customProperties.Remove(e.Key); else customProperties[e.Key] = e.Value;
		}
		if (isLocal) PhotonNetwork.SendMe();
	}
}

public class PhotonView : UnityEngine.MonoBehaviour {
	internal static List<PhotonView> all = new List<PhotonView>();
	int id;
	public PhotonPlayer owner;

	void Awake() { Register(this); }

	internal static void Register(PhotonView v) { all.RemoveAll(x => x == null); if (!all.Contains(v)) all.Add(v); }

	// Behaviours that have not asked for their view yet get it here, so a scene's RPC finds its target.
	internal static PhotonView Find(int id) {
		all.RemoveAll(x => x == null);
		PhotonView v = all.Find(x => x.viewID == id);
		if (v != null) return v;
		foreach (UnityEngine.MonoBehaviour mb in PhotonNetwork.Live()) if (mb is Photon.MonoBehaviour) Register(((Photon.MonoBehaviour)mb).photonView);
		return all.Find(x => x.viewID == id);
	}

	// Views placed in a scene get an ID from their path, the same in every process.
	public int viewID { get {
		if (id == 0) {
			string path = "";
			for (Transform t = transform; t != null; t = t.parent) path = t.name + "/" + path;
			uint h = 2166136261;
			foreach (char c in path) h = (h ^ c) * 16777619;
			id = (int)(h | 0x40000000) & 0x7fffffff;
		}
		return id;
	} set { id = value; } }

	public bool isMine { get { return owner == null ? !PhotonNetwork.connected || PhotonNetwork.isMasterClient : owner.isLocal; } }

	public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
		if (target == PhotonTargets.All) Run(methodName, parameters);
		PhotonNetwork.SendEvent("rpc", viewID, methodName, parameters);
	}

	internal void Run(string methodName, object[] parameters) {
		bool found = false;
		foreach (UnityEngine.MonoBehaviour mb in gameObject.GetComponents<UnityEngine.MonoBehaviour>()) found |= PhotonNetwork.Call(mb, methodName, parameters, true);
		if (!found) Debug.LogError("PhotonView " + viewID + " has no [PunRPC] method " + methodName);
	}


	// Lets the behaviours write (owner) or read (other copies) this view's state.
	internal List<object> Serialize(List<object> incoming) {
		PhotonStream s = new PhotonStream(incoming);
		foreach (UnityEngine.MonoBehaviour mb in gameObject.GetComponents<UnityEngine.MonoBehaviour>()) PhotonNetwork.Call(mb, "OnPhotonSerializeView", new object[] { s, new PhotonMessageInfo() }, false);
		return s.values;
	}
}

public class PhotonStream {
	internal List<object> values;
	int next;
	internal PhotonStream(List<object> incoming) { isWriting = incoming == null; values = incoming ?? new List<object>(); }
	public bool isWriting { get; private set; }
	public void SendNext(object obj) { values.Add(obj); }
	public object ReceiveNext() { return values[next++]; }
}

public class PhotonMessageInfo {}

public static class Extensions {
	public static PhotonView GetPhotonView(this GameObject go) { return go.GetComponent<PhotonView>(); }
}

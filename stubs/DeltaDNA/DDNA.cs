// Stands in for the DeltaDNA analytics SDK: StartSDK keeps its settings, RecordEvent queues each event (name and
// parameters) on the SDK's own ConcurrentQueue; nothing is uploaded. Tests read them through RecordedEvents.
using System.Collections.Generic;
using UnityEngine;

namespace DeltaDNA {
	public class Singleton<T> where T : new() {
		public static readonly T Instance = new T();
	}

	public class EventBuilder {
		public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public EventBuilder AddParam(string key, object value) { parameters[key] = value; return this; }
	}

	public class RecordedEvent {
		public readonly string name;
		public readonly Dictionary<string, object> parameters;

		public RecordedEvent(string name, Dictionary<string, object> parameters) { this.name = name; this.parameters = parameters; }
	}

	public class DDNA : Singleton<DDNA> {
		public const string AUTO_GENERATED_USER_ID = null;
		public string ClientVersion, EnvironmentKey, CollectURL, EngageURL, UserID;
		readonly ConcurrentQueue<RecordedEvent> queue = new ConcurrentQueue<RecordedEvent>();
		readonly List<RecordedEvent> recorded = new List<RecordedEvent>();

		public void StartSDK(string envKey, string collectURL, string engageURL, string userID) {
			EnvironmentKey = envKey; CollectURL = collectURL; EngageURL = engageURL;
			UserID = userID ?? System.Guid.NewGuid().ToString();
			Debug.Log("DDNA: started, client version " + ClientVersion + ", user " + UserID);
		}

		public void RecordEvent(string eventName, EventBuilder eventParams) {
			queue.Enqueue(new RecordedEvent(eventName, new Dictionary<string, object>(eventParams.parameters)));
		}

		// Every event recorded so far, oldest first; tests may Clear() it. Only this drains the queue, under the lock.
		public List<RecordedEvent> RecordedEvents {
			get { lock (recorded) { while (queue.Count > 0) recorded.Add(queue.Dequeue()); return recorded; } }
		}
	}
}

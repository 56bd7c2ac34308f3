// Stands in for the engine (UnityEngine): WWW does real HTTP (GET, or POST of a WWWForm's fields) on a background task;
// GAME_SERVER (WWW.serverOverride) replaces the scheme and host of every URL.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWWForm {
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public class WWW {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		static string server;
		static bool serverRead;
		public static string serverOverride {
			get { if (!serverRead) { server = Environment.GetEnvironmentVariable("GAME_SERVER"); serverRead = true; } return server; }
			set { server = value; serverRead = true; }
		}
		readonly Task task;
		public readonly string url;
		public string text = "", error = "";
		public byte[] bytes = new byte[0];
		// Simulated frames outrun the network, so asking waits for the answer (or the failure): a coroutine yielding
		// this WWW resumes on the next frame with it in.
		public bool isDone { get { task.Wait(); return true; } }

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form) {
			this.url = Redirect(url);
			task = Task.Run(async () => {
				try {
					HttpResponseMessage r = form == null ? await client.GetAsync(this.url) : await client.PostAsync(this.url, new FormUrlEncodedContent(form.fields));
					bytes = await r.Content.ReadAsByteArrayAsync();
					text = Encoding.UTF8.GetString(bytes);
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				} catch (Exception e) {
					error = e is TaskCanceledException ? "Request timed out" : e.GetBaseException().Message;
				}
			});
		}
		static string Redirect(string url) {
			string s = serverOverride;
			int i = url.IndexOf("://");
			if (string.IsNullOrEmpty(s) || i < 0) return url;
			int j = url.IndexOfAny(new[] { '/', '?' }, i + 3);
			return s.TrimEnd('/') + (j < 0 ? "/" : url[j] == '?' ? "/" + url.Substring(j) : url.Substring(j));
		}
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}

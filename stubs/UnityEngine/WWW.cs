// Stand-in for the Unity engine: WWW downloads over HttpClient; hosts other than this machine go through WWW.hostMap or fail as offline.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine;

public class WWW : IDisposable {
	public static Dictionary<string, string> hostMap = new Dictionary<string, string>();
	static readonly HttpClient client = new HttpClient();
	static readonly List<WWW> pending = new List<WWW>();

	readonly CancellationTokenSource cancel = new CancellationTokenSource();
	Task task;
	double started;
	readonly Stopwatch clock = Stopwatch.StartNew();
	byte[] data;
	string failure;
	Dictionary<string, string> headers = new Dictionary<string, string>();

	public string url { get; }
	public bool isDone => task == null || task.IsCompleted;
	public string error => isDone ? failure : null;
	public byte[] bytes => isDone && data != null ? data : Array.Empty<byte>();
	public string text => Encoding.UTF8.GetString(bytes);
	public Dictionary<string, string> responseHeaders => isDone ? headers : new Dictionary<string, string>();
	public Texture2D texture => new Texture2D(bytes);

	public WWW(string url) : this(url, null, null) { }

	public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
		this.url = url;
		Uri uri = new Uri(url);
		string target = url;
		// A host other than this machine with no hostMap entry leaves no task, so isDone and this
		// error hold as soon as the constructor returns and nothing is sent, whereas Unity's WWW
		// sends the request over the network and reports done only once it fails or answers.
		if (uri.Host != "localhost" && uri.Host != "127.0.0.1") {
			if (!hostMap.TryGetValue(uri.Host, out string local)) {
				failure = "Cannot resolve destination host";
				return;
			}
			target = local.TrimEnd('/') + uri.PathAndQuery;
		}
		HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
		if (postData != null) {
			request.Content = new ByteArrayContent(postData);
			request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
		}
		foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
			if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null) {
				request.Content.Headers.Remove(h.Key);
				request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			}
		task = Fetch(request);
		started = Time.ut;
		pending.Add(this);
	}

	// Each frame, once the game clock reads `now`: holds it until every pending request is done or has had as much real time as game time
	// since it began, so an answer lands within the game time it took.
	internal static void Settle(double now) {
		foreach (WWW w in pending.ToArray()) {
			TimeSpan left = TimeSpan.FromSeconds(now - w.started) - w.clock.Elapsed;
			if (left > TimeSpan.Zero) w.task.Wait(left);
			if (w.isDone) pending.Remove(w);
		}
	}

	async Task Fetch(HttpRequestMessage request) {
		try {
			using HttpResponseMessage response = await client.SendAsync(request, cancel.Token);
			data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
			foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
			headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
			if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
		} catch (Exception e) {
			failure = e.Message;
		}
	}

	public void Dispose() { cancel.Cancel(); }
}

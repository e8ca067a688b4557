// Stand-in for the engine's WWW and WWWForm: a real HTTP request (HttpClient) started by the constructor.
// Not the engine. A URL without a scheme gets "http://"; when a game server is set (GAME_SERVER, host:port)
// every request goes to it instead of the URL's host. A frame waiting on a request lasts up to its length in real
// time, as the engine's frames do, so simulated time does not outrun the reply.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly MultipartFormDataContent multipart = new MultipartFormDataContent();
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		bool files;
		public void AddField(string fieldName, string value) { multipart.Add(new StringContent(value ?? ""), fieldName); fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { multipart.Add(new ByteArrayContent(contents), fieldName, fileName); files = true; }
		/// <summary>As the engine sends it: url-encoded fields, or multipart/form-data once a file is added.</summary>
		internal HttpContent content => files ? multipart : new FormUrlEncodedContent(fields);
	}

	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		byte[] mBytes;
		string mError;

		public WWW(string url) : this(url, null) { }
		/// <summary>GET, or POST of the form.</summary>
		public WWW(string url, WWWForm form)
		{
			string target = Target(url);
			task = Task.Run(() => Run(target, form));
		}

		static string Target(string url)
		{
			if (!url.Contains("://")) url = "http://" + url;
			string server = Application.gameServer;
			if (string.IsNullOrEmpty(server)) return url;
			var b = new UriBuilder(url);
			string[] hp = server.Split(':');
			b.Host = hp[0];
			if (hp.Length > 1) b.Port = int.Parse(hp[1]);
			return b.Uri.ToString();
		}

		async Task Run(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage r = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.content);
				mBytes = await r.Content.ReadAsByteArrayAsync();
				if (!r.IsSuccessStatusCode) mError = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception e)
			{
				mBytes = new byte[0];
				mError = e.Message;
			}
		}

		public bool isDone => task.IsCompleted;
		internal bool WaitFrame() => task.Wait(TimeSpan.FromSeconds(Time.unscaledDeltaTime));
		public byte[] bytes => isDone ? mBytes : new byte[0];
		public string text => isDone ? System.Text.Encoding.UTF8.GetString(mBytes) : "";
		public string error => isDone ? mError : null;
	}
}

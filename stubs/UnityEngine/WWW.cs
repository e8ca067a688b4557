// Stand-in for the engine's WWW and WWWForm: a real HTTP request (HttpClient) started by the constructor.
// Not the engine. A URL without a scheme gets "http://"; when a game server is set (GAME_SERVER, host:port)
// every request goes to it instead of the URL's host.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly MultipartFormDataContent content = new MultipartFormDataContent();
		public void AddField(string fieldName, string value) { content.Add(new StringContent(value ?? ""), fieldName); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { content.Add(new ByteArrayContent(contents), fieldName, fileName); }
	}

	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		byte[] mBytes;
		string mError;

		public WWW(string url) : this(url, null) { }
		/// <summary>GET, or POST of the form's fields and files as multipart/form-data.</summary>
		public WWW(string url, WWWForm form)
		{
			task = Run(Target(url), form);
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
		public byte[] bytes => isDone ? mBytes : new byte[0];
		public string text => isDone ? System.Text.Encoding.UTF8.GetString(mBytes) : "";
		public string error => isDone ? mError : null;
	}
}

// Stand-in for UnityEngine.WWW and UnityEngine.WWWForm (Unity engine): real HTTP through HttpClient
// (file:// reads the file); a coroutine that yields the WWW waits until it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>Form fields, posted url-encoded as Unity does for a form without binary data.</summary>
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < m_fields.Count; i++)
				{
					if (i > 0) sb.Append('&');
					sb.Append(Uri.EscapeDataString(m_fields[i].Key)).Append('=').Append(Uri.EscapeDataString(m_fields[i].Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly string m_url;
		volatile bool m_done;
		string m_error;
		byte[] m_bytes = new byte[0];
		Texture2D m_texture;
		AssetBundle m_bundle;

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_url = url;
			Task.Run(() => Fetch(postData, headers));
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				Uri uri;
				if (!Uri.TryCreate(m_url, UriKind.Absolute, out uri)) { m_error = "<url> malformed"; return; }
				if (uri.IsFile)
				{
					string path = uri.LocalPath;
					if (!File.Exists(path)) { m_error = "Couldn't open file " + path; return; }
					m_bytes = File.ReadAllBytes(path);
					return;
				}
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
				string contentType = null;
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) { contentType = h.Value; continue; }
						req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
				}
				using (HttpResponseMessage resp = await s_client.SendAsync(req).ConfigureAwait(false))
				{
					m_bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (TaskCanceledException) { m_error = "Request timeout"; }
			catch (HttpRequestException e) { m_error = "Cannot connect to destination host" + (e.Message != null ? " (" + e.Message + ")" : ""); }
			catch (Exception e) { m_error = e.Message; }
			finally { m_done = true; }
		}

		public override bool keepWaiting { get { return !m_done; } }
		public bool isDone { get { return m_done; } }
		/// <summary>
		/// Progress only ever reads 0 or 1 in this stub, unlike Unity, which reports the fraction
		/// downloaded so far.
		/// </summary>
		public float progress { get { return m_done ? 1f : 0f; } }
		public string url { get { return m_url; } }
		public string error { get { return m_done ? m_error : null; } }

		void Check()
		{
			if (!m_done) throw new UnityException("WWW is not ready downloading yet");
		}

		public byte[] bytes { get { Check(); return m_bytes; } }

		public string text
		{
			get
			{
				Check();
				byte[] b = m_bytes;
				if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
				return Encoding.UTF8.GetString(b);
			}
		}

		public Texture2D texture
		{
			get
			{
				Check();
				if ((object)m_texture == null)
				{
					m_texture = new Texture2D(2, 2);
					if (!m_texture.LoadImage(m_bytes)) m_texture = new Texture2D(8, 8);
					m_texture.name = Path.GetFileNameWithoutExtension(new Uri(m_url).LocalPath);
				}
				return m_texture;
			}
		}


		public AssetBundle assetBundle
		{
			get
			{
				Check();
				if ((object)m_bundle == null && m_error == null) m_bundle = AssetBundle.LoadFromMemory(m_bytes);
				return m_bundle;
			}
		}



		/// <summary>
		/// Dispose here only drops the cached texture and bundle and leaves a running fetch going,
		/// unlike Unity, whose Dispose aborts a download in progress.
		/// </summary>
		public void Dispose() { m_texture = null; m_bundle = null; }
	}
}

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
	public class WWWForm
	{
		readonly List<KeyValuePair<string, byte[]>> m_fields = new List<KeyValuePair<string, byte[]>>();
		readonly List<string> m_fileNames = new List<string>();
		readonly List<string> m_types = new List<string>();
		readonly string m_boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);
		bool m_multipart;

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

		public void AddField(string fieldName, string value, Encoding e)
		{
			m_fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? "")));
			m_fileNames.Add(null);
			m_types.Add("text/plain; charset=\"" + e.WebName + "\"");
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_multipart = true;
			m_fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents ?? new byte[0]));
			m_fileNames.Add(fileName ?? fieldName + ".dat");
			m_types.Add(mimeType ?? "application/octet-stream");
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_multipart ? "multipart/form-data; boundary=\"" + m_boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				if (!m_multipart)
				{
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < m_fields.Count; i++)
					{
						if (i > 0) sb.Append('&');
						sb.Append(Uri.EscapeDataString(m_fields[i].Key)).Append('=').Append(Uri.EscapeDataString(Encoding.UTF8.GetString(m_fields[i].Value)));
					}
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				MemoryStream ms = new MemoryStream();
				for (int i = 0; i < m_fields.Count; i++)
				{
					StringBuilder part = new StringBuilder();
					part.Append("--").Append(m_boundary).Append("\r\n");
					part.Append("Content-Type: ").Append(m_types[i]).Append("\r\n");
					part.Append("Content-disposition: form-data; name=\"").Append(m_fields[i].Key).Append('"');
					if (m_fileNames[i] != null) part.Append("; filename=\"").Append(m_fileNames[i]).Append('"');
					part.Append("\r\n\r\n");
					byte[] head = Encoding.UTF8.GetBytes(part.ToString());
					ms.Write(head, 0, head.Length);
					ms.Write(m_fields[i].Value, 0, m_fields[i].Value.Length);
					ms.Write(new byte[] { 13, 10 }, 0, 2);
				}
				byte[] end = Encoding.UTF8.GetBytes("--" + m_boundary + "--\r\n");
				ms.Write(end, 0, end.Length);
				return ms.ToArray();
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
		Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();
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
					Dictionary<string, string> rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					rh["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					foreach (var h in resp.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in resp.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					m_responseHeaders = rh;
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
		public float progress { get { return m_done ? 1f : 0f; } }
		public float uploadProgress { get { return m_done ? 1f : 0f; } }
		public int bytesDownloaded { get { return m_done ? m_bytes.Length : 0; } }
		public string url { get { return m_url; } }
		public string error { get { return m_done ? m_error : null; } }
		public Dictionary<string, string> responseHeaders { get { return m_done ? m_responseHeaders : new Dictionary<string, string>(); } }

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

		public Texture2D textureNonReadable { get { return texture; } }

		public void LoadImageIntoTexture(Texture2D tex)
		{
			Check();
			if ((object)tex != null) tex.LoadImage(m_bytes);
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

		public AudioClip GetAudioClip(bool threeD) { AudioClip c = AudioClip.Create(Path.GetFileNameWithoutExtension(m_url), 0, 1, 44100, false); return c; }
		public AudioClip audioClip { get { return GetAudioClip(false); } }

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }

		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			if (s.Length == 0) return "";
			StringBuilder sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}

		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
		public static string UnEscapeURL(string s, Encoding e) { return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' ')); }

		public void Dispose() { m_texture = null; m_bundle = null; }
	}
}

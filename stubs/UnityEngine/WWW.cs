// Stands in for Unity's UnityEngine.WWW and WWWForm: real HTTP requests through System.Net.Http on the thread pool (file:// URLs read local files); textures are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		private readonly List<KeyValuePair<string, byte[]>> _fields = new List<KeyValuePair<string, byte[]>>();
		private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

		public WWWForm()
		{
			_headers["Content-Type"] = "application/x-www-form-urlencoded";
		}

		public void AddField(string fieldName, string value, Encoding e)
		{
			_fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? "")));
		}

		public Dictionary<string, string> headers { get { return new Dictionary<string, string>(_headers); } }

		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, byte[]> f in _fields)
				{
					if (sb.Length > 0)
					{
						sb.Append('&');
					}
					sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(WWW.EscapeBytes(f.Value));
				}
				return Encoding.ASCII.GetBytes(sb.ToString());
			}
		}
	}

	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		private readonly string _url;
		private volatile bool _isDone;
		private byte[] _bytes = new byte[0];
		private string _error;
		private Dictionary<string, string> _responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private Texture2D _texture;

		public WWW(string url)
		{
			_url = url;
			Start(null, null);
		}

		public WWW(string url, WWWForm form)
		{
			_url = url;
			Start(form.data, form.headers);
		}

		public string url { get { return _url; } }
		public bool isDone { get { return _isDone; } }
		public override bool keepWaiting { get { return !_isDone; } }
		public string error { get { return _isDone ? _error : null; } }
		public byte[] bytes { get { return _isDone ? _bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get { return _isDone ? _responseHeaders : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); } }

		public Texture2D texture
		{
			get
			{
				if (_texture == null)
				{
					_texture = new Texture2D(8, 8);
					_texture.LoadImage(bytes);
					_texture.name = Path.GetFileName(_url ?? "");
				}
				return _texture;
			}
		}

		public void Dispose()
		{
		}

		public static string UnEscapeURL(string s)
		{
			if (s == null)
			{
				return null;
			}
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		internal static string EscapeBytes(byte[] inBytes)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in inBytes)
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
				{
					sb.Append(c);
				}
				else if (c == ' ')
				{
					sb.Append('+');
				}
				else
				{
					sb.Append('%').Append(((int)b).ToString("x2"));
				}
			}
			return sb.ToString();
		}

		private void Start(byte[] inPostData, Dictionary<string, string> inHeaders)
		{
			Task.Run(() => Run(inPostData, inHeaders));
		}

		private async Task Run(byte[] inPostData, Dictionary<string, string> inHeaders)
		{
			try
			{
				Uri uri = new Uri(_url);
				if (uri.IsFile)
				{
					if (File.Exists(uri.LocalPath))
					{
						_bytes = File.ReadAllBytes(uri.LocalPath);
					}
					else
					{
						_error = "Couldn't open file " + uri.LocalPath;
					}
					return;
				}
				HttpRequestMessage request = new HttpRequestMessage(inPostData != null ? HttpMethod.Post : HttpMethod.Get, uri);
				string contentType = null;
				if (inHeaders != null)
				{
					foreach (KeyValuePair<string, string> h in inHeaders)
					{
						if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
						{
							contentType = h.Value;
						}
						else
						{
							request.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				}
				if (inPostData != null)
				{
					request.Content = new ByteArrayContent(inPostData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
				}
				using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
				{
					_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					headers["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
					{
						headers[h.Key] = string.Join(", ", h.Value);
					}
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
					{
						headers[h.Key] = string.Join(", ", h.Value);
					}
					_responseHeaders = headers;
					if ((int)response.StatusCode >= 400)
					{
						_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				Exception inner = e;
				while (inner.InnerException != null)
				{
					inner = inner.InnerException;
				}
				_error = inner is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host (" + inner.Message + ")";
			}
			finally
			{
				EngineHost.RememberDownload(_bytes, _url);
				_isDone = true;
			}
		}
	}
}

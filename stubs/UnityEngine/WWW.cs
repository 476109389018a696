// Stand-in for Unity 4's UnityEngine.WWW: a file:// URL reads the file, an http(s) URL to
// localhost or 127.0.0.1 is fetched, and any other address fails at once (this machine has no
// network) without being contacted.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task<byte[]> fetch;
		readonly byte[] bytes;
		readonly string failure;

		public WWW(string url)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				failure = "Malformed URL: " + url;
			}
			else if (uri.IsFile)
			{
				try
				{
					bytes = File.ReadAllBytes(uri.LocalPath);
				}
				catch (Exception e)
				{
					failure = "Couldn't open file " + uri.LocalPath + ": " + e.Message;
				}
			}
			else if ((uri.Scheme == "http" || uri.Scheme == "https") && (uri.Host == "localhost" || uri.Host == "127.0.0.1"))
			{
				fetch = client.GetByteArrayAsync(uri);
			}
			else
			{
				failure = "Could not resolve host: " + uri.Host;
			}
		}

		public bool isDone { get { return fetch == null || fetch.IsCompleted; } }

		public string error
		{
			get
			{
				if (fetch != null && fetch.IsCompleted && !fetch.IsCompletedSuccessfully)
				{
					return fetch.Exception == null ? "Request cancelled" : fetch.Exception.GetBaseException().Message;
				}
				return failure;
			}
		}

		/// <summary>
		/// The downloaded bytes, undecoded; null until done or after an error.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				if (!isDone || error != null)
				{
					return null;
				}
				return new Texture2D(fetch == null ? bytes : fetch.Result);
			}
		}
	}
}

// Stand-in for Unity 4's UnityEngine.WWW: a file:// URL reads the file, an http(s) URL to
// localhost or 127.0.0.1 is fetched within the frame, and any other address fails at once (this machine has no
// network) without being contacted. Host.Web points a named host at a URL on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		internal static readonly Dictionary<string, string> hosts = new Dictionary<string, string>();
		readonly byte[] bytes;
		readonly string failure;

		public WWW(string url)
		{
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri) && hosts.ContainsKey(uri.Host))
			{
				Uri.TryCreate(hosts[uri.Host].TrimEnd('/') + uri.PathAndQuery, UriKind.Absolute, out uri);
			}
			if (uri == null)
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
				try
				{
					bytes = client.GetByteArrayAsync(uri).GetAwaiter().GetResult();
				}
				catch (Exception e)
				{
					failure = e.Message;
				}
			}
			else
			{
				failure = "Could not resolve host: " + uri.Host;
			}
		}

		public bool isDone { get { return true; } }

		public string error { get { return failure; } }

		/// <summary>
		/// The downloaded bytes, undecoded; null after an error.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				if (error != null)
				{
					return null;
				}
				return new Texture2D(bytes);
			}
		}
	}
}

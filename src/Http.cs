/*
 * Downloads a URL either as UTF-8 text with up to three attempts or as raw bytes in a single
 * attempt.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Diagnostics;

namespace MileTix
{
    public static class Http
    {
        const int MaxRetries = 3;

        public static string ReadFile(string url) {
            Debug.Assert(url != null);
            string result = null;
            // Tries up to 3 times; a web error is traced and retried, and the last one is thrown.
            for (var retries = 0; result == null && retries < MaxRetries; retries++) {
				var client = new WebClient();
				// Reload bypasses any cached response, so each attempt fetches fresh content.
				client.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.Reload);
				try {
					using (var reader = new StreamReader(client.OpenRead(url), Encoding.GetEncoding("utf-8"))) {
						result = reader.ReadToEnd();
					}
				}
				catch (WebException ex) when (retries + 1 < MaxRetries) {
					Trace.WriteLine(string.Format("Exception: {0}", ex.Message));
				}
            }
            return result;
        }

        public static IEnumerable<byte> ReadFileBinary(string url) {
            Debug.Assert(url != null);
            var result = new List<byte>();
            var client = new System.Net.WebClient();
            client.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.Reload);
            using (var reader = new BinaryReader(client.OpenRead(url))) {
                byte[] data;
                // ReadBytes returns an empty array at end of stream, which stops the loop; chunks
                // are appended in order.
                while ((data = reader.ReadBytes(4096)) != null && data.Length > 0) {
                    result.AddRange(data);
                }
            }
            return result;
        }
    }
}

/*
 * Builds Retrosheet player page URLs from player IDs, reads the ID back out of such a URL, and
 * holds one shared FileCache built from the local read root and the site root.
 */
using System;
using System.Linq;

namespace MileTix
{
	/// <summary>
	/// Utility class for <a href="http://retrosheet.org">Retrosheet</a> stuff.
	/// </summary>
	public class Retrosheet
	{
		public const string HttpRoot = "http://www.retrosheet.org";
		public const string LocalReadRoot = @"F:\www.retrosheet.org\readcache";

		public static readonly FileCache FileCache = new FileCache(
			LocalReadRoot, null,
			HttpRoot,
			true
		);

		public const string PlayerPageUrlFormat = HttpRoot + @"/boxesetc/{0}/P{1}.htm";
		public static string GetPlayerPageUrl(string playerId)
		{
			System.Diagnostics.Debug.Assert(playerId != null);
			System.Diagnostics.Debug.Assert(playerId.Any());

            // The ID's first character names the folder: "smitj001" gives
            // /boxesetc/s/Psmitj001.htm under the root.
            return string.Format(PlayerPageUrlFormat, playerId[0], playerId);
        }

        public static string ParsePlayerIdFromPlayerPageUrl(string url)
        {
			System.Diagnostics.Debug.Assert(url != null);

			string id = null;
			var pos = url.LastIndexOf("/");
			if(pos >= 0)
			{
				// Skips the slash and the leading "P", then takes the text up to the next period,
				// reversing the format above. Returns null when the URL has no slash.
				pos += 2;
				var end = url.IndexOf(".", pos);
				id = url.Substring(pos, end - pos);
			}
			return id;
        }
	}
}

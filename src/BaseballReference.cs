using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;

namespace MileTix
{
	public class BaseballReference
	{
		/// <summary>
		/// The local roots are absolute Windows paths; FileCache uses them as prefixes when it maps
		/// URLs to files.
		/// </summary>
		public const string HttpRoot = @"http://www.baseball-reference.com";
		public const string LocalRoot = @"F:\www.baseball-reference.com";
		public const string LocalReadRoot = LocalRoot + @"\readcache";
		public const string PlayerPageUrlFormat = HttpRoot + @"/players/{0}/{1}.shtml";
		public const string TeamSeasonPageUrlFormat = HttpRoot + @"/teams/{0}/{1}.shtml";
		public const string FranchiseEncyclopediaPageUrlFormat = HttpRoot + @"/teams/{0}/";
		/// <summary>
		/// The cache is read-only and has no write root, so it only reads readcache files or
		/// downloads them into readcache.
		/// </summary>
		public static readonly FileCache FileCache = new FileCache(
			localReadRoot: LocalReadRoot,
			localWriteRoot: null,
			httpRoot: HttpRoot,
			isReadOnly: true
		);
		/// <summary>
		/// Maps the site's team codes, including those of relocated or renamed franchises, to the
		/// current club, so one franchise's history collects under one MLB.Team. Lookups are
		/// case-sensitive.
		/// </summary>
		public static readonly IDictionary<string, MLB.Team> BrTeamToMlbTeam = new Dictionary<string, MLB.Team>
        {
            { "ANA", MLB.Team.LAA }, // Anaheim Angels
			{ "ARI", MLB.Team.ARI }, // Arizona Diamondbacks
			{ "ATL", MLB.Team.ATL }, // Atlanta Braves
			{ "BAL", MLB.Team.BAL }, // Baltimore Orioles
			{ "BRO", MLB.Team.LAD }, // Brooklyn Dodgers
			{ "BOS", MLB.Team.BOS }, // Boston Red Sox
			{ "BSN", MLB.Team.ATL }, // Boston Braves
			{ "CAL", MLB.Team.LAA }, // California Angels
			{ "CHC", MLB.Team.CHC }, // Chicago Cubs
			{ "CHW", MLB.Team.CHW }, // Chicago White Sox
			{ "CIN", MLB.Team.CIN }, // Cincinnati Reds
			{ "CLE", MLB.Team.CLE }, // Cleveland Indians
			{ "COL", MLB.Team.COL }, // Colorado Rockies
			{ "DET", MLB.Team.DET }, // Detroit Tigers
			{ "FLA", MLB.Team.MIA }, // Florida Marlins
			{ "HOU", MLB.Team.HOU }, // Houston Astros
			{ "KCA", MLB.Team.OAK }, // Kansas City Athletics
			{ "KCR", MLB.Team.KC }, // Kansas City Royals
			{ "LAA", MLB.Team.LAA }, // Los Angeles Angels of Anaheim
			{ "LAD", MLB.Team.LAD }, // Los Angeles Dodgers
			{ "MIA", MLB.Team.MIA }, // Miami Marlins
			{ "MIL", MLB.Team.MIL }, // Milwaukee Brewers
			{ "MIN", MLB.Team.MIN }, // Minnesota Twins
			{ "MLN", MLB.Team.ATL }, // Milwaukee Braves
			{ "MON", MLB.Team.WSH }, // Montreal Expos
			{ "MTL", MLB.Team.WSH }, // Montreal Expos
			{ "NYM", MLB.Team.NYM }, // New York Mets
			{ "NYG", MLB.Team.SF }, // New York Giants
			{ "NYY", MLB.Team.NYY }, // New York Yankees
			{ "OAK", MLB.Team.OAK }, // Oakland Athletics
			{ "PHA", MLB.Team.OAK }, // Philadelphia Athletics
			{ "PHI", MLB.Team.PHI }, // Philadelphia Phillies
			{ "PIT", MLB.Team.PIT }, // Pittsburgh Pirates
			{ "SDP", MLB.Team.SD }, // San Diego Padres
			{ "SEA", MLB.Team.SEA }, // Seattle Mariners
			{ "SEP", MLB.Team.MIL }, // Seattle Pilots
			{ "SFG", MLB.Team.SF }, // San Francisco Giants
			{ "SLB", MLB.Team.BAL }, // St. Louis Browns
			{ "STL", MLB.Team.STL }, // St. Louis Cardinals
			{ "TBD", MLB.Team.TB }, // Tampa Bay Devil Rays
			{ "TBR", MLB.Team.TB }, // Tampa Bay Rays
			{ "TEX", MLB.Team.TEX }, // Texas Rangers
			{ "TOR", MLB.Team.TOR }, // Toronto Blue Jays
			{ "WSA", MLB.Team.TEX }, // Washington Senators (1961-71)
			{ "WSH", MLB.Team.MIN }, // Washington Senators (1901-60)
			{ "WSN", MLB.Team.WSH }, // Washington Nationals
		};

		/// <summary>
		/// Player pages are grouped in a folder named by the id's first letter; for example "abc01"
		/// gives /players/a/abc01.shtml.
		/// </summary>
		public static string GetPlayerPageUrl(string playerId)
		{
			Debug.Assert(playerId != null);
			var idDir = string.Empty;
			// An empty id gives an empty folder segment rather than throwing.
			if (playerId != null && playerId.Length >= 1)
			{
				idDir = playerId.Substring(0, 1);
			}
			return string.Format(PlayerPageUrlFormat, idDir, playerId);
		}

		public static string GetTeamSeasonPageUrl(MLB.Team team, int year)
		{
			Debug.Assert(Enum.IsDefined(typeof(MLB.Team), team));
			// The enum name, not its numeric value, is formatted into the URL, for example BOS and
			// 2004 give /teams/BOS/2004.shtml; five clubs go by another code on the site.
			var code = team.ToString();
			switch (team)
			{
				case MLB.Team.KC: code = "KCR"; break;
				case MLB.Team.SD: code = "SDP"; break;
				case MLB.Team.SF: code = "SFG"; break;
				case MLB.Team.TB: code = "TBR"; break;
				case MLB.Team.WSH: code = "WSN"; break;
			}
			return string.Format(TeamSeasonPageUrlFormat, code, year);
		}

		// parse strings such as "6-2", return 74
		public static int ParseHeight(string str)
		{
			Debug.Assert(str != null);
			var parts = str.
				Trim().
				Replace(" ", string.Empty).
				Split(new[] { '-' });
			// Missing or non-numeric parts count as 0, so "6" gives 72 and "" gives 0.
			var heightFt = parts.Length > 0 ? Utils.Convert<int>(parts[0], 0) : 0;
			var heightIn = parts.Length > 1 ? Utils.Convert<int>(parts[1], 0) : 0;
			var heightInTotal = heightIn + (12 * heightFt); // inches
			return heightInTotal;
		}

		public static int ParseWeight(string str)
		{
			Debug.Assert(str != null);
			// remove trailing "lb"
			if (str.EndsWith("lb"))
			{
				// Only a lowercase "lb" suffix with no space before it is stripped.
				str = str.Substring(0, str.Length - 2);
			}
			Debug.Assert(str.All(ch => char.IsDigit(ch)));
			var sb = new StringBuilder();
			// Non-digit characters are dropped before parsing, so "200 lbs" parses as 200; a
			// string with no digits makes int.Parse throw.
			foreach (var ch in str)
			{
				if (char.IsDigit(ch))
				{
					sb.Append(ch);
				}
			}
			return int.Parse(sb.ToString());
		}

		/// <summary>
		/// Returns the file name between the last '/' and ".shtml", for example
		/// ".../players/a/abc01.shtml" gives "abc01", or null when either marker is missing.
		/// </summary>
		public static string ParsePlayerIdFromUrl(string url)
		{
			Debug.Assert(url != null);
			var slashIndex = url.LastIndexOf("/");
			if (slashIndex < 0)
			{
				return null;
			}
			var shtmlIndex = url.IndexOf(".shtml", slashIndex);
			if (shtmlIndex < 0)
			{
				return null;
			}
			slashIndex++; // move past '/'
			return url.Substring(slashIndex, shtmlIndex - slashIndex);
		}

        /// <summary>
        /// Reads the header cells of the first row in the next &lt;thead&gt; at or after pos.
        /// Returns null if no such row exists; otherwise sets endPos to the start of that row's
        /// "&lt;/tr&gt;" so scanning can continue from there.
        /// </summary>
        public static List<string> ParseTableHeaders(string html, int pos, out int endPos) {
            Debug.Assert(html != null);
            // init
            endPos = pos;
            // the <thead>
            pos = html.IndexOf("<thead>", pos);
            if (pos < 0) {
                return null;
            }
            var theadEndPos = html.IndexOf("</thead>", pos);
            if (theadEndPos < 0) {
                return null;
            }
            // the <tr>
            pos = html.IndexOf("<tr", pos);
            // A <tr> found beyond </thead> belongs to the table body, so it is rejected.
            if ((pos < 0) || (pos > theadEndPos)) {
                return null;
            }
            var trEndPos = html.IndexOf("</tr>", pos);
            if ((trEndPos < 0) || (trEndPos > theadEndPos)) {
                return null;
            }
            // the table header row - columns are <th>
	        var headerRow = html.Substring(pos, trEndPos - pos);
            var result = Utils.ParseHtmlTableHeaderRow(headerRow);
            endPos = trEndPos;
            return result.ToList();
		}
	}
}

/*
 * Builds the static HTML of a baseball site from player data and hands every page to one shared
 * FileCache, which both reads cached source pages and writes output. Player records come from XML
 * files in the database folder, and the all-time roster page can be read back and scanned for
 * player URLs. The roster is written as one full page plus one page per initial letter. Each
 * player gets a frameset home page whose banner frame loads the general, stats, timeline, photo
 * and card pages into a lower frame named "frame". A list of names paired with player links,
 * sorted longest first, is built once and passed through the biography and timeline formatting so
 * that names become internal links. Static fields are initialized in textual order, so FileCache
 * and the row color tables depend on the fields declared above them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Text;

namespace MileTix
{
    /// <summary>
    /// Holds no instance state: all members are static, so the paths, the FileCache and the color
    /// tables are shared by every caller for the life of the process.
    /// </summary>
    public class QuaviTor
    {

        /// <summary>
        /// LocalRoot joins this drive with a backslash and the site folder name, and every local
        /// path below is derived from LocalRoot.
        /// </summary>
        public const string LocalDrive = "F:";
        public const string LocalRoot = LocalDrive + "\\www.QuaviTor.example";
        /// <summary>
        /// GetPlayerUrls lowercases this value and compares roster links against it, then prepends
        /// it to relative links, so changing it changes which links count as absolute.
        /// </summary>
        public const string HttpRoot = "http://QuaviTor.example";
        public const string FtpRoot = "ftp://QuaviTor.example/public_html";

        /// <summary>
        /// Used for the year-count cell in every stats footer: 12 becomes "12 yr". N0 adds group
        /// separators for the current culture, so 1234 would read "1,234 yr" under en-US.
        /// </summary>
        private const string TotalYearsFormat = "{0:N0} yr";

        /// <summary>
        /// Path.Combine inserts the separator, so this is LocalRoot followed by \readcache. The
        /// write cache, database and players folders are built the same way, and GetPlayers looks
        /// for XML files in the players folder.
        /// </summary>
        public static readonly string LocalReadRoot = Path.Combine(LocalRoot, "readcache");
        public static readonly string LocalWriteRoot = Path.Combine(LocalRoot, "writecache");
        public static readonly string DatabaseRoot = Path.Combine(LocalRoot, "database");
        public static readonly string PlayerDatabaseRoot = Path.Combine(DatabaseRoot, "players");

        /// <summary>
        /// Every read and write in this class goes through this instance. Its arguments are the
        /// static paths above, which C# initializes first only because they appear earlier in the
        /// file. If this field were moved above them, the constructor would receive null paths.
        /// </summary>
        public static readonly FileCache FileCache = new FileCache(
            LocalReadRoot,
            LocalWriteRoot,
            HttpRoot,
            false,
            FtpRoot,
            "<ftp-username>",
            "<ftp-password>",
            true);

        /// <summary>
        /// Maps a country name to the short code shown in the roster's last column.
        /// GeneratePlayerRosterEntry compares names case-insensitively through ToLower and takes
        /// the first match. A name that is not listed is shown in full.
        /// </summary>
        private static readonly IEnumerable<Tuple<string, string>> PlaceTable = new List<Tuple<string, string>>() {
            Tuple.Create("Dominican Republic", "DR"),
            Tuple.Create("Mexico", "MX"),
            Tuple.Create("Japan", "JP"),
            Tuple.Create("Panama", "PN"),
            Tuple.Create("Canada", "CN"),
            Tuple.Create("Puerto Rico", "PR"),
            Tuple.Create("Australia", "AU"),
            Tuple.Create("France", "FR"),
            Tuple.Create("United Kingdom", "UK"),
            Tuple.Create("Taiwan", "TW"),
            Tuple.Create("Cuba", "CU"),
            Tuple.Create("Colombia", "CL"),
            Tuple.Create("Venezuela", "VZ"),
            Tuple.Create("Honduras", "HN"),
            Tuple.Create("Nicaragua", "NI")
        };

        /// <summary>
        /// Relative URL that GetPlayerUrls reads back through FileCache to recover the player links
        /// written by WritePlayerRoster.
        /// </summary>
        public const string AllTimeRosterUrl = "players/roster.html";

        /// <summary>
        /// Recovers absolute player page URLs from the all-time roster HTML. It returns null when
        /// the page yields no text or has no &lt;tbody&gt;...&lt;/tbody&gt; block, and an empty
        /// list when the body has no player cells. Each row written by GeneratePlayerRosterEntry
        /// starts with "&lt;td align=left&gt;&lt;a href=", and the scan depends on that exact text,
        /// so changing the row markup changes what this method finds.
        /// </summary>
        public static List<string> GetPlayerUrls()
        {
            // When ReadOptionalFile yields null, the method returns null at once, before any
            // parsing.
            var text = FileCache.ReadOptionalFile(AllTimeRosterUrl, false);
            
            if (text == null)
                return null;

            List<string> urls = new List<string>();
            string tbody_tag = "<tbody>";
            int tbody_pos = text.IndexOf(tbody_tag);
            if (tbody_pos < 0)
                return null;

            string end_tag = "</tbody>";
            // The closing tag is searched from the opening tag onward, so only the first table
            // body is scanned, and the loop below stops at end_pos.
            int end_pos = text.IndexOf(end_tag, tbody_pos);
            if (end_pos < 0)
                return null;

            // Lowercased once so that the prefix tests below ignore case: a link in capitals still
            // counts as absolute.
            string http_root = HttpRoot.ToLower();
            // Scans rows of the roster table up to </tbody>, by the player cell that opens each
            // row, with or without a row color. Manager links are skipped, and anything after
            // ".html" (anchors, query strings) is cut off.
            for (int pos = text.IndexOf("<td align=left>", tbody_pos + 1); pos > 0 && pos < end_pos;
                pos = text.IndexOf("<td align=left>", pos + 1))
            {
                // pos comes back through the out argument, so the next IndexOf starts after this
                // link. If the captured text is "/players/ID.html target=_top", as in rows written
                // by this class, the cut at ".html" below leaves "/players/ID.html".
                string url = Utils.GetTextBetween(text, pos, "<a href=", ">", out pos);
                string url_lower = url.ToLower();
                if (!url_lower.Contains("/managers/"))
                {
                    // Worked example of the whole normalization: "doe_ana.html#top" is cut to
                    // "doe_ana.html", becomes "/players/doe_ana.html", and is finally prefixed
                    // with HttpRoot. A link with no ".html" is kept whole.
                    var pos2 = url_lower.IndexOf(".html");
                    if (pos2 >= 0)
                        url = url.Substring(0, pos2 + ".html".Length);

                    // A relative link is taken to sit under /players/, and the site root is then
                    // prefixed when it is absent; an absolute link is kept as it is.
                    if (!url.StartsWith("/") && !url_lower.StartsWith(http_root))
                        url = "/players/" + url;
                    // A fresh ToLower is taken here because url may have gained the "/players/"
                    // prefix after url_lower was computed.
                    if (!url.ToLower().StartsWith(http_root))
                        url = HttpRoot + url;
                    urls.Add(url);
                }
            }

            return urls;
        }

        /// <summary>
        /// These are the two layouts for a player page: id "doe_ana" maps to "players/doe_ana.html"
        /// in the old form or "players/pl/doe_ana.html" in the new form. GetPlayerHtml tries both.
        /// GetPlayerHomePageFileName uses the old form, so the generated frameset pages land at the
        /// old path.
        /// </summary>
        public const string OldPlayerPageUrlFormat = "players/{0}.html";
        public const string NewPlayerPageUrlFormat = "players/pl/{0}.html";

        public static string GetOldPlayerPageUrl(string playerId)
        {
            return string.Format(OldPlayerPageUrlFormat, playerId);
        }

        public static string GetNewPlayerPageUrl(string playerId)
        {
            return string.Format(NewPlayerPageUrlFormat, playerId);
        }

        /// <summary>
        /// Returns the name between the last slash or backslash before the first ".html" and that
        /// extension: a URL ending in "/players/doe_ana.html" gives "doe_ana", and so does a path
        /// ending in "\doe_ana.HTML", because the extension is matched in a lowercased copy. It
        /// returns null when ".html" is absent. If there is no separator at all, LastIndexOf yields
        /// -1, so the id starts at index 0.
        /// </summary>
        public static string ParsePlayerIdFromUrl(string url)
        {
            var pos1 = url.ToLower().IndexOf(".html");
            if (pos1 < 0)
            {
                return null;
            }

            // Replace swaps one character for one character, so positions found in the copy are
            // also valid in url itself.
            var pos2 = 1 + url.Replace("\\", "/").LastIndexOf("/", pos1);
            return url.Substring(pos2, pos1 - pos2);
        }

        /// <summary>
        /// Loads the raw HTML of a player page from the first of six sources that has it. For the
        /// old URL it tries the write cache, then the read cache; it does the same for the new URL;
        /// then it calls FileCache.ReadOptionalFile for the old URL and then the new one. Checking
        /// the write cache before the read cache lets a page written locally take precedence over a
        /// cached copy. The null assertions act only in debug builds, so in a release build a page
        /// found nowhere returns null.
        /// </summary>
        public static string GetPlayerHtml(string id)
        {
            Debug.Assert(id != null);
            string oldPlayerPageUrl = GetOldPlayerPageUrl(id);
            string newPlayerPageUrl = GetNewPlayerPageUrl(id);
            string text = null;
            string filePath;

            // filePath is assigned inside each condition so that the trace message names the path
            // that actually matched.
            if (File.Exists(filePath = FileCache.GetLocalWritePath(oldPlayerPageUrl)))
            {
                Trace.WriteLine(string.Format("Reading {0}", filePath));
                text = Utils.ReadFile(filePath);
            }
            else if (File.Exists(filePath = FileCache.GetLocalReadPath(oldPlayerPageUrl)))
            {
                Trace.WriteLine(string.Format("Reading {0}", filePath));
                text = Utils.ReadFile(filePath);
            }
            else if (File.Exists(filePath = FileCache.GetLocalWritePath(newPlayerPageUrl)))
            {
                Trace.WriteLine(string.Format("Reading {0}", filePath));
                text = Utils.ReadFile(filePath);
            }
            else if (File.Exists(filePath = FileCache.GetLocalReadPath(newPlayerPageUrl)))
            {
                Trace.WriteLine(string.Format("Reading {0}", filePath));
                text = Utils.ReadFile(filePath);
            }
            else if (null != (text = FileCache.ReadOptionalFile(oldPlayerPageUrl, false)))
            {   // Read from cache or who knows where else
            }
            else if (null != (text = FileCache.ReadOptionalFile(newPlayerPageUrl, false)))
            {   // Read from cache or who knows where else
            }

            Debug.Assert(text != null);
            return text;
        }

        public static string GenerateQuaviTorId(Player player)
        {
            Debug.Assert(player != null);
            return GenerateQuaviTorId(player.FirstName, player.LastName);
        }

        /// <summary>
        /// Builds the id as "Last_First" with periods removed, then strips diacritics: last name
        /// "Doe" and first name "A.J." give "Doe_AJ". The id then becomes part of every page path
        /// under players/.
        /// </summary>
        public static string GenerateQuaviTorId(string firstName, string lastName)
        {
            Debug.Assert(firstName != null);
            Debug.Assert(lastName != null);
            var dirty = string.Format("{0}_{1}", lastName, firstName).Replace(".", string.Empty);
            return Utils.RemoveDiacritics(dirty);
        }

        /// <summary>
        /// Writes the full roster to /players/roster.html and one page per initial letter to
        /// /players/aaaroster{letter}.html, each with a navigation row of letters. Every player
        /// needs a non-empty LastName, because its first character is indexed. players is
        /// enumerated several times (for the letters, the full page and each letter's subset), so a
        /// lazily produced sequence is re-run each time.
        /// </summary>
        public static void WritePlayerRoster(IEnumerable<Player> players)
        {
            Trace.WriteLine("Writing all-time roster");
            // Letters are diacritic-stripped, uppercased, deduplicated and sorted, so all names
            // that start with the same letter once diacritics are removed share one page.
            var letters = players.Select(p => Utils.RemoveDiacritics(p.LastName[0]).ToString().ToUpperInvariant())
                                 .Distinct()
                                 .OrderBy(letter => letter).ToList();
            // On the full roster every letter is a link, because nolink is null, and there is no
            // "All" cell.
            var nav = "<p><center><table><tr>\n" + GeneratePlayerRosterLegend(letters, null) + "\n</tr></table></center>";
            var text = GeneratePlayerRoster(players, nav);
            FileCache.WriteFile("/players/roster.html", text, false, "utf-8");

            foreach (var letter in letters)
            {
                // The subset test strips diacritics from the whole last name and compares ignoring
                // case, which matches how the letter was derived. GeneratePlayerRoster sorts again
                // on the same keys.
                var subset = players.Where(p => Utils.RemoveDiacritics(p.LastName).StartsWith(
                    letter, StringComparison.InvariantCultureIgnoreCase))
                        .OrderBy(p => Utils.RemoveDiacritics(p.LastName), StringComparer.InvariantCultureIgnoreCase)
                        .ThenBy(p => Utils.RemoveDiacritics(p.FirstName), StringComparer.InvariantCultureIgnoreCase).ToList();
                // The letter pages sit beside roster.html, so the relative "All" link and the
                // legend's relative aaaroster links resolve within /players/.
                nav = "<p><center><table><tr><td><a href=roster.html>All</td>"
                    + GeneratePlayerRosterLegend(letters, letter)
                    + "</tr></table></center>";
                text = GeneratePlayerRoster(subset, nav);
                // The file name uses the lowercase letter, which matches the hrefs built by
                // GeneratePlayerRosterLegend: letter "M" is written to aaarosterm.html.
                FileCache.WriteFile(string.Format("/players/aaaroster{0}.html", letter.ToLowerInvariant()), text, false, "utf-8");
            }
        }

        /// <summary>
        /// Produces one &lt;td&gt; per letter, joined by newlines. The letter equal to nolink is
        /// plain text, marking the current page, and every other letter links to its page. Example
        /// with letters A and B and nolink "B": "&lt;td&gt;&lt;a
        /// href=aaarostera.html&gt;A&lt;/a&gt;&lt;/td&gt;" then "&lt;td&gt;B&lt;/td&gt;". The
        /// StringBuilder is cleared and reused for each cell.
        /// </summary>
        private static string GeneratePlayerRosterLegend(IEnumerable<string> letters, string nolink)
        {
            var sb = new StringBuilder();
            var list = new List<string>();

            foreach (var letter in letters)
            {
                sb.Clear();
                sb.Append("<td>");
                if (letter != nolink)
                {
                    sb.Append(string.Format("<a href=aaaroster{0}.html>", letter.ToLowerInvariant()));
                }
                sb.Append(letter);
                if (letter != nolink)
                {
                    sb.Append("</a>");
                }
                sb.Append("</td>");
                list.Add(sb.ToString());
            }
            return string.Join("\n", list);
        }

        /// <summary>
        /// Pairs the tooltip text (Title, emitted as the header cell's title attribute) with the
        /// short visible header. The number of headers also sets how many &lt;col&gt; elements each
        /// stats table emits.
        /// </summary>
        private struct ColumnHeader
        {
            public string Title;
            public string Header;

            public ColumnHeader(string title, string header)
            {
                Title = title;
                Header = header;
            }
        }

        /// <summary>
        /// Assembles a roster page in this order: file header, optional navigation, table head,
        /// rows, table footer with the sorting script, file footer. Rows are sorted by last name,
        /// then first name, with diacritics removed and case ignored. A null navHtml simply
        /// contributes nothing.
        /// </summary>
        private static string GeneratePlayerRoster(IEnumerable<Player> players, string navHtml = null)
        {
            Debug.Assert(players != null);
            var sb = new StringBuilder();

            sb.Append(GeneratePlayerRosterFileHeader());
            sb.Append(navHtml ?? string.Empty);
            sb.Append(GeneratePlayerRosterTableHeader());

            var i = 0;
            foreach (var player in players
                .OrderBy(p => Utils.RemoveDiacritics(p.LastName), StringComparer.InvariantCultureIgnoreCase)
                .ThenBy(p => Utils.RemoveDiacritics(p.FirstName), StringComparer.InvariantCultureIgnoreCase))
            {
                // i counts rows from 0, so with two colors row 0 is white, row 1 light gray, row 2
                // white again, and so on.
                var bgcolor = TableRowColors[i++ % TableRowHtmlColors.Length];
                sb.Append(GeneratePlayerRosterEntry(MLB.Team.HOU, player, bgcolor));
            }

            sb.Append(GeneratePlayerRosterTableFooter());
            sb.Append(GeneratePlayerRosterFileFooter());

            return sb.ToString();
        }

        /// <summary>
        /// Closes the table body and attaches the SortableTable script to the table with id
        /// "roster". The six "CaseInsensitiveString" column types must match the six header cells
        /// and the six cells in each row, so adding a column means changing all three places.
        /// </summary>
        private static string GeneratePlayerRosterTableFooter()
        {
            var sb = new StringBuilder();

            sb.AppendLine("</tbody></table>");

            sb.AppendLine("<script type=text/javascript>");
            sb.AppendLine("//<![CDATA[");
            sb.AppendLine("var st = new SortableTable(document.getElementById(\"roster\"),");
            sb.Append("[");
            sb.Append(string.Join(",", Enumerable.Repeat("\"CaseInsensitiveString\"", 6/*columns*/)));
            sb.AppendLine("]);//]]>");
            sb.AppendLine("</script>");

            sb.AppendLine("</center>");
            sb.AppendLine("</center>");
            sb.AppendLine("</td></tr></table>");

            return sb.ToString();
        }

        private static string GeneratePlayerRosterFileFooter()
        {
            return "</body></html>";
        }

        /// <summary>
        /// The six header cells and the &lt;col&gt; list, whose third column is centered for the
        /// seasons, must stay in step with the cells written by GeneratePlayerRosterEntry. The
        /// footer script looks up the table by the id "roster".
        /// </summary>
        private static string GeneratePlayerRosterTableHeader()
        {
            var sb = new StringBuilder();
            sb.AppendLine("<center>");
            sb.AppendLine("<table class=sort-table id=roster cellspacing=0>");
            sb.AppendLine("<col/><col/><col align=center/><col/><col/><col/>");
            sb.AppendLine("<thead>");
            sb.AppendLine("<tr><td>Player</td><td>Pos</td><td>Seasons</td><td>Born</td><td>Birthplace</td><td>&nbsp;</td>");
            sb.AppendLine("</tr></thead>");
            sb.AppendLine("<tbody>");
            return sb.ToString();
        }

        /// <summary>
        /// Loads the sortable table script and stylesheets that the footer script relies on.
        /// </summary>
        private static string GeneratePlayerRosterFileHeader()
        {
            var sb = new StringBuilder();
            sb.AppendLine("<html><title>QuaviTor - Astros All-Time Roster</title>");
            sb.AppendLine("<script src=/css/sortabletable.js></script>");
            sb.AppendLine("<link rel=stylesheet type=text/css href=/css/ad.css>");
            sb.AppendLine("<link rel=stylesheet type=text/css href=/css/sortabletable.css>");
            sb.AppendLine("<body class=content>");
            return sb.ToString();
        }

        /// <summary>
        /// The row background cycle shared by the roster and every stats table. Adding a color here
        /// lengthens the cycle everywhere.
        /// </summary>
        static readonly Utils.Color[] TableRowColors = new[] {
            Utils.Color.White,
            Utils.Color.LightGray };

        /// <summary>
        /// Derived from TableRowColors, so it must stay below it: static fields initialize in
        /// textual order, and placed above it Select would run on null. Both arrays have the same
        /// length, and the roster relies on that when it takes the modulus from this array but
        /// indexes the other.
        /// </summary>
        static readonly string[] TableRowHtmlColors = TableRowColors.Select(Utils.HtmlColor).ToArray();

        /// <summary>
        /// Renders one six-cell roster row. The first cell must keep "&lt;td align=left&gt;&lt;a
        /// href=" exactly as written, because GetPlayerUrls reads the roster back by that text.
        /// Seasons come from GetPlayerYearRanges and positions from GetPlayerMainPositionCodes. A
        /// player without birth info gets empty date and place cells.
        /// </summary>
        private static string GeneratePlayerRosterEntry(MLB.Team team, Player player, Utils.Color bgcolor = Utils.Color.White)
        {
            var sb = new StringBuilder();

            // Birthplace is split on commas. With three parts (city, state, country) the state is
            // dropped, leaving city and country; with one part (or no birth info) the second is empty.
            var places = (player.BirthInfo?.PlaceOfBirth ?? string.Empty).Split(',').Select(s => s.Trim()).ToList();
            // Examples: "Springfield, State, Country" becomes ["Springfield", "Country"].
            // "Springfield, Mexico" keeps both parts, and the table below then replaces "Mexico"
            // with its code. An empty or missing place becomes ["", ""]. With four or more parts
            // nothing is removed, so the second part is shown.
            if (places.Count == 3) //	city, state, country (may be diplomatic)
                places.RemoveAt(1);
            if (places.Count == 1)
                places.Add(string.Empty);

            // Known country names are shortened to their codes.
            var place_part = PlaceTable.FirstOrDefault(place => place.Item1.ToLower() == places[1].ToLower());
            if (place_part != null)
                places[1] = place_part.Item2;

            sb.Append(string.Format("<tr bgcolor={0}>", Utils.HtmlColor(bgcolor)));
            sb.AppendFormat("<td align=left><a href=/players/{0}.html target=_top>{1}</a></td>",
                player.QuaviTorId, player.CommonName);
            sb.Append(GenerateTableDatum(GetPlayerMainPositionCodes(player, team)));
            sb.Append(GenerateTableDatum(GetPlayerYearRanges(player, MLB.Team.HOU)));
            sb.Append(GenerateTableDatum(player.BirthInfo == null ? string.Empty : FormatPlayerDate(player.BirthInfo.DateOfBirth)));
            sb.Append(GenerateTableDatum(places[0]));
            sb.Append(GenerateTableDatum(places[1]));
            sb.AppendLine("</tr>");
            return sb.ToString();
        }

        /// <summary>
        /// Formats as an abbreviated month, an unpadded day and a four-digit year, so the fourth of
        /// July 1970 becomes "Jul 4, 1970". Month names follow the current culture.
        /// </summary>
        private static string FormatPlayerDate(DateTime date)
        {
            return date.ToString("MMM d, yyyy");
        }

        private static string ReplaceSpacesWithNbsp(string text)
        {
            return text.Replace(" ", "&nbsp;");
        }

        /// <summary>
        /// Calls ToString on the value, so a null datum throws. Callers pass strings, which are
        /// empty when there is nothing to show.
        /// </summary>
        private static string GenerateTableDatum(object datum)
        {
            return "<td>" + datum.ToString() + "</td>";
        }

        /// <summary>
        /// Turns the seasons played for a team into text such as "1998-2001, 2004-06". Each tuple
        /// from Utils.GetRanges is formatted by FormatYearRange, and the results are joined with ",
        /// ".
        /// </summary>
        public static string GetPlayerYearRanges(Player player, MLB.Team team)
        {
            var years = player.GetYearsPlayedForTeam(team);
            var ranges = Utils.GetRanges(years);
            return string.Join(", ", ranges.Select(range => FormatYearRange(range)));
        }

        /// <summary>
        /// Chooses one of three forms. A single year, (2004, 2004), gives "2004". Two years in the
        /// same century, (2004, 2006), give "2004-06": the end year is reduced to 6 and padded to
        /// two digits. Across a century, (1998, 2001), both years are written in full as
        /// "1998-2001", because 1998/100 is 19 and 2001/100 is 20.
        /// </summary>
        private static string FormatYearRange(Tuple<int/*start*/, int/*end*/> range)
        {
            string text;
            if (range.Item1 == range.Item2)
                text = range.Item1.ToString();
            else if (GetCentury(range.Item1) == GetCentury(range.Item2))
                text = string.Format("{0}-{1:00}", range.Item1, range.Item2 % 100);
            else
                text = string.Format("{0}-{1}", range.Item1, range.Item2);
            return text;
        }

        /// <summary>
        /// Uses integer division, so 1999 gives 19 and 2000 gives 20. This result decides whether
        /// FormatYearRange shortens the end year.
        /// </summary>
        private static int GetCentury(int year)
        {
            return year / 100;
        }

        /// <summary>
        /// Builds the name-to-link list once from allPlayers, so any biography can link to any
        /// known player, but writes pages only for players. The list is kept longest name first,
        /// which InsertLinksForPlayerNamesIntoNonHyperlinkText depends on.
        /// </summary>
        public static void WritePlayerPages(IEnumerable<Player> players, IEnumerable<Player> allPlayers)
        {
            Trace.WriteLine("Writing player pages:");

            var playerNamesAndLinks = GetPlayerNamesAndLinks(allPlayers).OrderByDescending(p => p.Key.Length);

            Utils.ForEach(players, p => WritePlayerPage(p, playerNamesAndLinks));
        }

        /// <summary>
        /// Returns null, not an empty sequence, when the folder does not exist. Otherwise every
        /// .xml file directly in the folder (not in subfolders) is parsed with Player.FromXml.
        /// ToList reads all files at once, so later enumeration does not read the disk again.
        /// </summary>
        private static IEnumerable<Player> GetPlayers(string dir)
        {
            Debug.Assert(dir != null);
            IEnumerable<Player> players = null;

            if (Directory.Exists(dir))
            {
                Trace.WriteLine("Reading player XML:");
                players = Directory.GetFiles(dir, "*.xml")
                                    .Select(filePath => Player.FromXml(Utils.ReadFile(filePath)))
                                    .ToList();
            }

            return players;
        }

        // Warning: Returns all players, which may not represent all existing players because
        // some players are temporarily not in the database because their player pages aren't
        // in the playerlog.txt file
        public static IEnumerable<Player> GetPlayers()
        {
            return GetPlayers(PlayerDatabaseRoot);
        }

        /// <summary>
        /// Each player writes its own XML file through SaveToXmlFile; where that file goes is
        /// decided by Player.
        /// </summary>
        public static void SavePlayers(IEnumerable<Player> players)
        {
            Utils.ForEach(players, player => player.SaveToXmlFile());
        }

        /// <summary>
        /// Collects every possible name of every player together with that player's link markup.
        /// When two players share a name, the first player in input order keeps it and later ones
        /// are skipped, so each name links to exactly one page. The Any check scans the list for
        /// every name, so the cost grows with the square of the number of names. The result is
        /// sorted longest first; the sort is stable, so names of equal length keep their input
        /// order.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> GetPlayerNamesAndLinks(IEnumerable<Player> players)
        {
            var namesAndLinks = new List<KeyValuePair<string, string>>(); /*key=name, value=link*/

            foreach (var player in players)
            {
                foreach (var name in player.PossibleNames)
                {
                    if (!namesAndLinks.Any(kvp => kvp.Key == name))
                    {
                        // The link's visible text is the name itself, which lets
                        // InsertLinksForPlayerNamesIntoNonHyperlinkText replace a name in place
                        // with a link showing the same words.
                        var link = GetInternalPlayerLink(player.QuaviTorId, name);
                        namesAndLinks.Add(new KeyValuePair<string, string>(name, link));
                    }
                }
            }

            return namesAndLinks.OrderByDescending(kvp => kvp.Key.Length);
        }

        // IMPORTANT: Also generates player timeline, general, stats, and frameset pages.
        public static void WritePlayerPage(Player player,
            IEnumerable<KeyValuePair<string, string/*link*/>> playerLinks = null)
        {
            // The frameset, banner, general and stats pages are written every time. The timeline,
            // photos and cards pages are written only when their source data is not null. The
            // banner decides which links to show from these same fields, so changing one condition
            // affects whether a banner link points at a page that was written.
            Trace.WriteLine(player.QuaviTorId);

            WritePlayerHomePage(player);
            WritePlayerBannerPage(player);
            WritePlayerGeneralPage(player, playerLinks);
            WritePlayerStatsPage(player);

            if (player.TradesAndTransactions2 != null
                || player.ThisDateInAstrosHistory != null
                || player.TradesAndTransactions != null)
            {
                WritePlayerTimelinePage(player, playerLinks);
            }

            if (player.Photos != null)
            {
                WritePlayerPhotosPage(player);
            }

            if (player.TradingCards != null)
            {
                WritePlayerTradingCardsPage(player);
            }
        }

        /// <summary>
        /// The photo page sits at players/p/photos/ID.html. The banner's Photos link uses the same
        /// path with a leading slash, so the two must change together; the same holds for the
        /// cards, timeline, general, banner and stats paths below.
        /// </summary>
        private static string GetPlayerPhotosPageFileName(Player player)
        {
            return string.Format("players/p/photos/{0}.html", player.QuaviTorId);
        }

        /// <summary>
        /// Writes only when a page was produced. GeneratePlayerPhotosPage returns null for a null
        /// or empty photo list, and in that case nothing is written and null is returned.
        /// </summary>
        private static string WritePlayerPhotosPage(Player player)
        {
            var filePath = GetPlayerPhotosPageFileName(player);
            var text = GeneratePlayerPhotosPage(player);

            if (text != null)
            {
                FileCache.WriteFile(filePath, text, false, "utf-8");
            }

            return text;
        }

        /// <summary>
        /// Lists each photo with a caption. Each photo URL is passed through
        /// Utils.RemovePrefixIgnoringCase with FileCache.HttpRoot before being written as the image
        /// source. Returns null for a null player, a null list or an empty list.
        /// </summary>
        private static string GeneratePlayerPhotosPage(Player player)
        {
            StringBuilder sb = null;
            if (player != null && player.Photos != null && player.Photos.Any())
            {
                var http_root = FileCache.HttpRoot;
                sb = new StringBuilder();
                sb.AppendLine("<html>");
                sb.AppendLine("<link rel=\"stylesheet\" type=\"text/css\" href=\"/players/player.css\">");
                sb.AppendLine("<body>");
                sb.AppendLine("<p><br><center><span class=header1>Player Photos</span>");
                sb.AppendLine("<br><font size=-1><i>Unless stated otherwise, all photos are courtesy of the Houston Astros</i></font>");

                foreach (var photoUrl in player.Photos)
                {
                    sb.AppendLine("<table><tr><td>");
                    sb.AppendLine(string.Format("<img src={0}>", Utils.RemovePrefixIgnoringCase(photoUrl, http_root)));
                    sb.AppendLine("<center><font size=-1><i>");
                    sb.AppendLine("(c) Houston Astros");
                    sb.AppendLine("</i></font></center>");
                    sb.AppendLine("</td></tr></table>");
                }

                sb.AppendLine("</body></html>");
            }

            return sb == null ? null : sb.ToString();
        }

        private static string GetPlayerTradingCardsPageFileName(Player player)
        {
            return string.Format("players/p/cards/{0}.html", player.QuaviTorId);
        }

        private static string WritePlayerTradingCardsPage(Player player)
        {
            var filePath = GetPlayerTradingCardsPageFileName(player);
            var text = GeneratePlayerTradingCardsPage(player);

            if (text != null)
            {
                FileCache.WriteFile(filePath, text, false, "utf-8");
            }

            return text;
        }

        /// <summary>
        /// Lays the cards out four per row. The number of rows is (count + 3) / 4, rounded up: 10
        /// cards give 3 rows, holding indices 0-3, 4-7 and 8-9. The inner loop's bound,
        /// Math.Min(count, 4 * (r + 1)), keeps the last row short instead of running past the list.
        /// Returns null when there are no cards.
        /// </summary>
        private static string GeneratePlayerTradingCardsPage(Player player)
        {
            StringBuilder sb = null;
            var http_root = FileCache.HttpRoot;
            if (player != null && player.TradingCards != null && player.TradingCards.Any())
            {
                sb = new StringBuilder();
                sb.AppendLine("<html>");
                sb.AppendLine("<link rel=\"stylesheet\" type=\"text/css\" href=\"/ad.css\">");
                sb.AppendLine("<body class=content>");
                sb.AppendLine("<p><br><font class=header>Card Gallery</font>");
                sb.AppendLine("<table>");

                var count = player.TradingCards.Count;
                // This is the integer ceiling of count / 4: 4 cards give 7/4 = 1 row, and 5 cards
                // give 8/4 = 2 rows.
                var rows = (count + 3) / 4;

                for (int r = 0; r < rows; r++)
                {
                    sb.AppendLine("<tr>");

                    for (int n = Math.Min(count, 4 * (r + 1)), i = 4 * r; i < n; i++)
                    {
                        var card = player.TradingCards[i];

                        sb.AppendLine("<td><table><tr><td align=center>");
                        sb.AppendLine(string.Format("<img src={0}><br>", Utils.RemovePrefixIgnoringCase(card.PhotoUrl, http_root)));
                        // Each card shows its image, then a link to its page with the description
                        // as the link text, opened at top level so it leaves the frameset.
                        sb.AppendLine(string.Format("<a href={0} target=_top>{1}</a>", Utils.RemovePrefixIgnoringCase(card.PageUrl, http_root), card.Description));
                        sb.AppendLine("<br><br></td></tr></table></td>");
                    }

                    sb.AppendLine("</tr>");
                }

                sb.AppendLine("</table>");
                sb.AppendLine("</body></html>");
            }

            return sb == null ? null : sb.ToString();
        }

        private static string GetPlayerTimelinePageFileName(Player player)
        {
            return string.Format("players/p/timeline/{0}.html", player.QuaviTorId);
        }

        /// <summary>
        /// Writes whatever GeneratePlayerTimelinePage returns. WritePlayerPage calls this only when
        /// at least one timeline source is not null, which is exactly the case in which the
        /// generator returns text.
        /// </summary>
        private static string WritePlayerTimelinePage(Player player,
            IEnumerable<KeyValuePair<string, string/*link*/>> playerLinks = null)
        {
            var filePath = GetPlayerTimelinePageFileName(player);
            var text = GeneratePlayerTimelinePage(player, playerLinks);
            FileCache.WriteFile(filePath, text, false, "utf-8");
            return text;
        }

        // Warning: Some pre-1999 players may not have timeline pages
        private static string GeneratePlayerTimelinePage(Player player,
            IEnumerable<KeyValuePair<string, string/*link*/>> playerLinks = null)
        {
            // Returns null only when all three sources are null. The older free-text trades take
            // precedence: when TradesAndTransactions is set, TradesAndTransactions2 is ignored. If
            // the lists exist but are empty, the page ends after its header with no sections.
            StringBuilder sb = null;

            if (player.ThisDateInAstrosHistory != null
                || player.TradesAndTransactions != null
                || player.TradesAndTransactions2 != null)
            {
                sb = new StringBuilder();
                sb.AppendLine("<html><link rel=\"stylesheet\" type=\"text/css\" href=\"/ad.css\">");
                sb.AppendLine("<body class=content>");
                sb.AppendLine(string.Format("<p><br><font class=header>{0} - Timeline</font>", player.CommonName));

                string formatted;
                if (player.TradesAndTransactions != null)
                {   // Older player pages
                    sb.AppendLine("<br>");
                    sb.AppendLine("<p><font class=subheader>Astros Trades & Transactions</font>");
                    sb.AppendLine("<p>");
                    formatted = FormatOldTradesAndTransactions(player.TradesAndTransactions, playerLinks);
                    sb.AppendLine(formatted);
                }
                else if (player.TradesAndTransactions2 != null && player.TradesAndTransactions2.Any())
                {   // Newer player pages
                    sb.AppendLine("<br>");
                    sb.AppendLine("<p><font class=subheader>Astros Trades & Transactions</font>");
                    sb.AppendLine("<p>");
                    formatted = FormatTradesAndTransactions(MLB.Team.HOU, player.TradesAndTransactions2, playerLinks);
                    sb.AppendLine(formatted);
                }

                if (player.ThisDateInAstrosHistory != null && player.ThisDateInAstrosHistory.Any())
                {   // Not all players have this section
                    sb.AppendLine("<br>");
                    sb.AppendLine("<p><font class=subheader>This Date in Astros History</font>");
                    sb.AppendLine("<p>");
                    formatted = FormatThisDateInAstrosHistory(player.ThisDateInAstrosHistory, playerLinks);
                    sb.AppendLine(formatted);
                }

                sb.Append("</body></html>");
            }

            return sb == null ? null : sb.ToString();
        }

        /// <summary>
        /// Parses free-form trade text into dated entries and renders them as a table. Each
        /// non-empty line is split at its first hyphen: "May 3, 1999 - traded to ..." becomes the
        /// date May 3, 1999 and the text "Traded to ...". Lines with no hyphen, or whose prefix
        /// DateTime.TryParse rejects under the current culture, are dropped. If no line yields a
        /// date, the flattened text is returned instead, with break and paragraph tags turned into
        /// newlines and bold tags removed.
        /// </summary>
        private static string FormatOldTradesAndTransactions(string text,
            IEnumerable<KeyValuePair<string, string/*link*/>> playerLinks = null)
        {
            Debug.Assert(text != null);

            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            // The idea is to reduce <p>, <br>, and whitespace to '\n' in order to
            // make the text easier to parse.
            var html = Utils.ReplaceWhitespace(text, ' ').Trim()
                .Replace("<br>", "<p>").Replace("<p>", "\n");
            html = html.Replace("<b>", string.Empty).Replace("</b>", string.Empty);

            // Because <br> was turned into <p> before <p> became a newline, both kinds of break
            // end up as newlines here. These Replace calls are case-sensitive, so tags in capitals
            // remain in the text.
            var parts = html.Split('\n');
            var lines = parts.Where(str => str.Trim().Length > 0).Select(str => str.Trim());

            var entries = new List<DatedText>();
            foreach (var line in lines)
            {
                var pos = line.IndexOf('-');
                if (pos >= 0)
                {
                    var dateString = line.Substring(0, pos).Trim();
                    var entryText = Utils.CapitalizeFirstLetter(line.Substring(pos + 1).Trim());
                    DateTime date;
                    if (DateTime.TryParse(dateString, out date))
                    {
                        entries.Add(new DatedText(date, entryText, true));
                    }
                }
            }

            var formatted = html;
            if (entries.Any())
            {
                formatted = FormatTradesAndTransactions(entries, playerLinks);
            }

            return formatted;
        }

        /// <summary>
        /// Keeps the part of a date-sorted trade history spent with the club. An entry containing
        /// "Houston" opens a stint and is kept, and every later entry is kept until one that starts
        /// with "Granted ", "Traded by the Houston" or "Released by the Houston", or contains "
        /// from the Houston". That closing entry is still kept, and inclusion then stops until the
        /// next mention. Example: signed elsewhere (dropped), traded to the club (kept), released
        /// by the club (kept, and it closes the stint), signed elsewhere (dropped).
        /// </summary>
        private static IEnumerable<DatedText> FilterTradesAndTransactions(MLB.Team team, IEnumerable<DatedText> trades)
        {
            var filtered = new List<DatedText>();
            var sorted = trades.OrderBy(trade => trade.Date).ToList();
            var include = false;

            foreach (var trade in sorted)
            {
                var text = "Houston";
                if (trade.Text.Contains(text))
                {
                    include = true;
                }

                if (include)
                {
                    filtered.Add(trade);
                }

                if (trade.Text.StartsWith("Granted "))
                {
                    include = false;
                }
                else if (trade.Text.StartsWith("Traded by the " + text))
                {
                    include = false;
                }
                else if (trade.Text.StartsWith("Released by the " + text))
                {
                    include = false;
                }
                else if (trade.Text.Contains(" from the " + text))
                {   // "Release from the [club]"
                    include = false;
                }
            }

            return filtered;
        }

        /// <summary>
        /// Returns an empty string when the list is null or filtering leaves nothing, so the caller
        /// can append the result without checking.
        /// </summary>
        private static string FormatTradesAndTransactions(MLB.Team team, IList<DatedText> trades,
            IEnumerable<KeyValuePair<string, string/*link*/>> playerLinks = null)
        {
            string formatted = string.Empty;
            if (trades != null)
            {
                var filtered = FilterTradesAndTransactions(team, trades);
                if (filtered != null && filtered.Any())
                {
                    formatted = FormatTradesAndTransactions(filtered, playerLinks);
                }
            }
            return formatted;
        }

        /// <summary>
        /// Sorts by date before rendering, whatever order the input had. Each entry renders its own
        /// row HTML through DatedText.ToHtml with the link list. Null or empty input gives an empty
        /// string rather than an empty table.
        /// </summary>
        private static string FormatTradesAndTransactions(IEnumerable<DatedText> trades,
            IEnumerable<KeyValuePair<string, string/*link*/>> playerLinks = null)
        {
            var sb = new StringBuilder();

            if (trades != null && trades.Any())
            {
                sb.AppendLine("<table>");

                foreach (var entry in trades.OrderBy(t => t.Date))
                {
                    sb.AppendLine(entry.ToHtml(playerLinks));
                }

                sb.AppendLine("</table>");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Unlike the trades table, these entries are rendered in the order stored, without sorting
        /// by date.
        /// </summary>
        private static string FormatThisDateInAstrosHistory(IList<DatedText> tdiah,
            IEnumerable<KeyValuePair<string, string/*link*/>> playerLinks = null)
        {
            var sb = new StringBuilder();

            if (tdiah != null && tdiah.Any())
            {
                sb.AppendLine("<table>");

                foreach (var entry in tdiah)
                {
                    sb.AppendLine(entry.ToHtml(playerLinks));
                }

                sb.AppendLine("</table>");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes the general page, which the frameset's lower frame loads by default.
        /// </summary>
        private static void WritePlayerGeneralPage(Player player,
            IEnumerable<KeyValuePair<string, string/*link*/>> playerLinks = null)
        {
            var filePath = GetPlayerGeneralPageFileName(player);
            var text = GeneratePlayerGeneralPage(player, playerLinks);
            FileCache.WriteFile(filePath, text, false, "utf-8");
        }

        private static string GetPlayerGeneralPageFileName(Player player)
        {
            return string.Format("players/p/general/{0}.html", player.QuaviTorId);
        }

        /// <summary>
        /// The frameset home page is written at the old player URL, players/ID.html. This is the
        /// same href used by the roster rows and by GetInternalPlayerLink.
        /// </summary>
        private static string GetPlayerHomePageFileName(Player player)
        {
            return string.Format(OldPlayerPageUrlFormat, player.QuaviTorId);
        }

        /// <summary>
        /// The 64-pixel top row holds the banner and the rest holds the general page. The lower
        /// frame is named "frame", which is the target used by the banner's page links.
        /// </summary>
        private static string GeneratePlayerHomePage(Player player)
        {
            Debug.Assert(player != null);

            var sb = new StringBuilder();
            sb.AppendLine("<html><head>");
            sb.AppendLine(string.Format("<title>Player Profile - {0}</title>", player.CommonName));
            sb.AppendLine("<frameset rows=\"64,*\" border=0>");
            sb.AppendLine(string.Format("<frame src=/players/p/top/{0}.html noresize marginwidth=0>", player.QuaviTorId));
            sb.AppendLine(string.Format("<frame src=/players/p/general/{0}.html name=frame marginwidth=0>", player.QuaviTorId));
            sb.AppendLine("</frameset></head></html>");
            return sb.ToString();
        }

        private static string WritePlayerHomePage(Player player)
        {
            var text = GeneratePlayerHomePage(player);
            var filePath = GetPlayerHomePageFileName(player);
            FileCache.WriteFile(filePath, text, false, "utf-8");
            return text;
        }

        private static string GetPlayerBannerPageFileName(Player player)
        {
            return string.Format("players/p/top/{0}.html", player.QuaviTorId);
        }

        private static string WritePlayerBannerPage(Player player)
        {
            var text = GeneratePlayerBannerPage(player);
            var filePath = GetPlayerBannerPageFileName(player);
            FileCache.WriteFile(filePath, text, false, "utf-8");
            return text;
        }

        // This is the top/banner frame for player pages, to be displayed by the frameset page
        private static string GeneratePlayerBannerPage(Player player)
        {
            Debug.Assert(player != null);
            var sb = new StringBuilder();
            sb.AppendLine("<html>");
            sb.AppendLine("<link rel=stylesheet type=text/css href=/ad.css>");
            sb.AppendLine(string.Format("<title>Player Profile - {0}</title>", player.CommonName));
            sb.AppendLine("<body class=banner>");
            sb.AppendLine("<table cellspacing=0><tr>");
            sb.AppendLine(string.Format("<td><nobr><font class=bannername>{0}&nbsp;&nbsp;</font>", player.CommonName));
            // Links marked target=_top replace the whole frameset, while links marked target=frame
            // load into the lower frame named by the home page.
            sb.AppendLine("&nbsp;<a class=bannerlink href=/ target=_top>HOME</a>&nbsp;");
            sb.AppendLine("&nbsp;<a class=bannerlink href=/history target=_top>History</a>&nbsp;");
            sb.AppendLine("&nbsp;<a class=bannerlink href=/history/players.html target=frame>Players</a>&nbsp;");
            sb.AppendLine("&nbsp;<a class=bannerlink href=/players target=_top>Roster</a>&nbsp;");
            sb.AppendLine(string.Format("&nbsp;<a class=bannerlink href=/players/p/general/{0}.html target=frame>General</a>&nbsp;", player.QuaviTorId));
            sb.AppendLine(string.Format("&nbsp;<a class=bannerlink href=/players/p/stats/{0}.html target=frame>Stats</a>&nbsp;", player.QuaviTorId));
            // The Timeline link appears when the old text is not null or either list has entries.
            // The Photos and Cards links each need a non-empty list.
            if (player.ThisDateInAstrosHistory != null && player.ThisDateInAstrosHistory.Any()
                || player.TradesAndTransactions != null
                || (player.TradesAndTransactions2 != null && player.TradesAndTransactions2.Any()))
            {
                sb.AppendLine(string.Format("&nbsp;<a class=bannerlink href=/players/p/timeline/{0}.html target=frame>Timeline</a>&nbsp;", player.QuaviTorId));
            }
            if (player.Photos != null && player.Photos.Any())
            {
                sb.AppendLine(string.Format("&nbsp;<a class=bannerlink href=/players/p/photos/{0}.html target=frame>Photos</a>&nbsp;", player.QuaviTorId));
            }
            if (player.TradingCards != null && player.TradingCards.Any())
            {
                sb.AppendLine(string.Format("&nbsp;<a class=bannerlink href=/players/p/cards/{0}.html target=frame>Cards</a>&nbsp;", player.QuaviTorId));
            }
            sb.AppendLine("</nobr></tr>");
            sb.AppendLine("<tr><td>");
            sb.AppendLine("<nobr><font class=\"disclaimer\">All logos and trademarks are (c) Houston Astros, MLB, or their associated team</font></nobr>");
            sb.AppendLine("</tr></table>");

            sb.AppendLine("</body></html>");
            return sb.ToString();
        }

        // This is the main or general frame for player pages, to be displayed by the frameset page
        private static string GeneratePlayerGeneralPage(Player player,
            IEnumerable<KeyValuePair<string, string/*link*/>> playerLinks = null)
        {
            Debug.Assert(player != null);
            var sb = new StringBuilder();
            sb.AppendLine("<html>");
            sb.AppendLine("<link rel=stylesheet type=text/css href=/ad.css>");
            sb.AppendLine("<body class=playerbio>");
            sb.AppendLine("<table width=750 cellspacing=0 cellpadding=0><tr><td valign=top>");
            sb.AppendLine("<table cellspacing=0 cellpadding=0><tr><td class=playerphoto>");
            // The portrait path is derived from the id alone; whether the image exists is not
            // checked.
            sb.AppendLine(string.Format("<img src=/players/{0}.jpg width=150><br><font class=playerphototext>(c) Houston Astros</font>", player.QuaviTorId));
            sb.AppendLine("</tr></table>");
            sb.AppendLine("<br><b>See Also:</b><br>");
            // Each "See Also" entry appears only when its source field is not null. External links
            // open in a new window (target=_blank), while the deceased list opens at top level and
            // jumps to the anchor named by the player's id.
            if (player.DeathInfo != null)
            {
                sb.AppendLine(string.Format("<a href=/history/deceased.html#{0} target=_top>Astros in the Sky</a><br>", player.QuaviTorId));
            }
            if (player.DeadballEraUrl != null)
            {
                sb.AppendLine(string.Format("<a href=\"{0}\" target=_blank>The Deadball Era</a><br>", player.DeadballEraUrl));
            }
            if (player.BaseballReferenceId != null)
            {
                sb.AppendLine(string.Format("<a href=\"{0}\" target=_blank>Baseball Reference</a><br>", player.BaseballReferenceUrl));
            }
            if (player.RetrosheetUrl != null)
            {
                sb.AppendLine(string.Format("<a href=\"{0}\" target=_blank>Retrosheet</a><br>", player.RetrosheetUrl));
            }
            if (player.SabrBioUrl != null)
            {
                sb.AppendLine(string.Format("<a href=\"{0}\" target=_blank>SABR Bio Project</a><br>", player.SabrBioUrl));
            }
            if (player.BaseballAlmanacUrl != null)
            {
                sb.AppendLine(string.Format("<a href=\"{0}\" target=_blank>Baseball Almanac</a><br>", player.BaseballAlmanacUrl));
            }
            if (player.Greatest21DaysUrl != null)
            {
                sb.AppendLine(string.Format("<a href=\"{0}\" target=_blank>Greatest 21 Days</a><br>", player.Greatest21DaysUrl));
            }
            if (player.WikipediaUrl != null)
            {
                sb.AppendLine(string.Format("<a href=\"{0}\" target=_blank>Wikipedia</a><br>", player.WikipediaUrl));
            }
            if (player.HallOfFame != null)
            {
                // Uses the player's stored Hall of Fame URL or, failing that, a default built from
                // the diacritic-free names. If both are null, the label is shown without a link.
                var url = player.HallOfFame.Url
                    ?? HallOfFame.GetDefaultPlayerUrl(Utils.RemoveDiacritics(player.FirstName), Utils.RemoveDiacritics(player.LastName));
                if (url != null)
                {
                    sb.AppendLine(string.Format("<a href=\"{0}\" target=_blank>{1}</a><br>", url, "Baseball Hall of Fame"));
                }
                else
                {
                    sb.AppendLine(string.Format("{0}<br>", "Baseball Hall of Fame"));
                }
            }
            if (player.FoundationName != null && player.FoundationUrl != null)
            {
                    sb.AppendLine(string.Format("<a href=\"{0}\" target=_blank>{1}</a><br>",
                        player.FoundationUrl, player.FoundationName));
            }
            if (player.TwitterInfo != null)
            {
                sb.AppendLine(string.Format("<br><b>Twitter</b>:<br><a href=\"{0}\" target=_blank>{1}</a><br>",
                    player.TwitterInfo.Url, player.TwitterInfo.Handle));
            }
            var positions = GetPlayerMainPositionCodes(player, MLB.Team.HOU);
            sb.AppendLine("<br><p class=links>");
            sb.AppendLine("");
            sb.AppendLine("<td width=10>");

            sb.AppendLine("<td valign=top>");
            sb.AppendLine("<font class=+1>");
            sb.AppendLine(string.Format("<b>Position:</b> {0} &nbsp;&nbsp;&nbsp;&nbsp;", positions));
            // BirthInfo?.DateOfBirth yields a null DateTime? when birth info is missing.
            // string.Format renders a null argument as an empty string, so "Born:" is then left
            // blank instead of throwing.
            sb.AppendLine(string.Format("<b>Born:</b> {0:MMM d, yyyy} &nbsp;&nbsp;&nbsp;&nbsp;", player.BirthInfo?.DateOfBirth));
            sb.AppendLine(string.Format("<b>Bats:</b> {0} &nbsp;&nbsp;&nbsp;&nbsp;", player.Bats));
            sb.AppendLine(string.Format("<b>Throws:</b> {0}</font>", player.Throws));
            sb.AppendLine("<p class=bio>");

            // Chooses the body text. With no biography, the full stats tables are placed inline. A
            // biography is trimmed and, when a link list is given, has player names turned into
            // links, so a null playerLinks leaves names as plain text.
            var text = player.Biography == null
                ? GeneratePlayerStats(player)
                : playerLinks == null ? player.Biography.Trim()
                : InsertLinksForPlayerNames(player.Biography.Trim(), playerLinks);

            sb.AppendLine(text);

            sb.AppendLine("</tr>");
            sb.AppendLine("</table>");
            sb.AppendLine("</body></html>");
            return sb.ToString();
        }

        /// <summary>
        /// Lists the positions where the player made more than 10 percent of the team outs, most
        /// outs first, joined by "/". Example: 800, 150 and 50 outs at three positions total 1000,
        /// giving 80, 15 and 5 percent, so only the first two codes appear. Exactly 10 percent is
        /// left out because the test is strict. Positions for which
        /// Baseball.IsSpecificOutfieldPosition is true are removed before the total is taken, so
        /// they neither count toward it nor appear.
        /// </summary>
        public static string GetPlayerMainPositionCodes(Player player, MLB.Team team)
        {
            var outsByPos = player.GetOutsPlayedByPosition(team).Where(kvp => !Baseball.IsSpecificOutfieldPosition(kvp.Key));
            var totalOutsPlayed = outsByPos.Select(kvp => kvp.Value).Sum();
            int threshold = 10; //%
            IEnumerable<string> posList;

            if (totalOutsPlayed <= 0)
            {   // Probably one of the "Pitchers page" players
                posList = (player.PitchingStats != null && player.PitchingStats.Any(
                    stat => stat.Team == team)) ? new List<string> {"P"} : new List<string> {"PH"};
            }
            else
            {
                // 100f forces floating-point division. With integers, 105 outs of 1000 would give
                // 10 and be left out; as a float it is 10.5 and kept. The query is lazy and is
                // evaluated only when string.Join enumerates it.
                posList = outsByPos.Where(kvp => 100f * kvp.Value / totalOutsPlayed > threshold)
                    .OrderByDescending(kvp => kvp.Value).Select(
                        kvp => Baseball.GetPositionCode(kvp.Key).ToUpper());
            }

            return string.Join("/", posList);
        }

        /// <summary>
        /// Wraps GeneratePlayerStats in a bare body; the fragment brings its own script and
        /// stylesheet tags.
        /// </summary>
        private static string WritePlayerStatsPage(Player player)
        {
            var text = GeneratePlayerStatsPage(player);
            var filePath = GetPlayerStatsPageFileName(player);
            FileCache.WriteFile(filePath, text, false, "utf-8");
            return text;
        }

        private static string GetPlayerStatsPageFileName(Player player)
        {
            return string.Format("/players/p/stats/{0}.html", player.QuaviTorId);
        }

        private static string GeneratePlayerStatsPage(Player player)
        {
            var sb = new StringBuilder();

            sb.AppendLine("<html>");
            sb.AppendLine("<body class=content>");
            sb.AppendLine(GeneratePlayerStats(player));
            sb.AppendLine("</body>");
            sb.AppendLine("</html>");
            return sb.ToString();
        }

        /// <summary>
        /// Orders the tables by the player's main position for the team. When the main position is
        /// pitcher, the pitching and opposing-batter tables come first, then fielding and batting.
        /// Anyone else gets batting and fielding, plus the two pitching tables only if a pitching
        /// season for the team exists. Each Format method returns an empty string when it has no
        /// data. A "Last updated" note with the current local date and time in short format is
        /// added when the player has a season for the team in the current calendar year.
        /// </summary>
        private static string GeneratePlayerStats(Player player)
        {
            var sb = new StringBuilder();

            sb.AppendLine("<script src=/css/sortabletable.js></script>");
            sb.AppendLine("<link rel=stylesheet type=text/css href=/css/ad.css>");
            sb.AppendLine("<link rel=stylesheet type=text/css href=/css/sortabletable.css>");
            sb.AppendLine(string.Format("<p><br><font class=header>{0} - Statistics</font>", player.CommonName));

            var primary = player.GetMainPosition(MLB.Team.HOU) == Baseball.Position.Pitcher;

            if (primary)
            {
                sb.AppendLine(FormatPitchingStats(player, MLB.Team.HOU));
                sb.AppendLine(FormatOpponentBattingStats(player, MLB.Team.HOU));
                sb.AppendLine(FormatFieldingStats(player, MLB.Team.HOU));
                sb.AppendLine(FormatBattingStats(player, MLB.Team.HOU));
            }
            else
            {
                sb.AppendLine(FormatBattingStats(player, MLB.Team.HOU));
                sb.AppendLine(FormatFieldingStats(player, MLB.Team.HOU));
                if (player.PitchingStats != null &&
                    player.PitchingStats.Any(stat => stat.Team == MLB.Team.HOU))
                {
                    sb.AppendLine(FormatPitchingStats(player, MLB.Team.HOU));
                    sb.AppendLine(FormatOpponentBattingStats(player, MLB.Team.HOU));
                }
            }

            if (player.PlayedForTeamInYear(MLB.Team.HOU, DateTime.Now.Year))
            {
                sb.AppendFormat("<p><font size=-1><i>Last updated: {0:g}</i></font>", DateTime.Now);
                sb.AppendLine();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds the fielding table of a player's seasons for one team. Rows are limited to
        /// positions where Baseball.IsSpecificPosition holds and are ordered by year, then by outs
        /// descending, so within a year the most-played position comes first and only that row
        /// shows the year and age. The footer holds per-position career rows, present only with at
        /// least two positions and at least two years, then one grand total row. Returns an empty
        /// string when the player has no fielding stats for the team.
        /// </summary>
        private static string FormatFieldingStats(Player player, MLB.Team team = MLB.Team.HOU)
        {
            var sb = new StringBuilder();

            if (player.FieldingStats != null && player.FieldingStats.Any(stat => stat.Team == team))
            {
                var headers = new List<ColumnHeader>()
                {
                    new ColumnHeader("Year", "Year"),
                    new ColumnHeader("Age on June 30", "Age"),
                    new ColumnHeader("Position", "Pos"),
                    new ColumnHeader("Games Played", "G"),
                    new ColumnHeader("Games Started", "GS"),
                    new ColumnHeader("Innings Played", "Inn"),
                    new ColumnHeader("Putouts", "PO"),
                    new ColumnHeader("Assists", "A"),
                    new ColumnHeader("Errors Committed", "E"),
                    new ColumnHeader("Fielding Pct", "Pct"),
                    new ColumnHeader("Double Plays Turned", "DP"),
                    new ColumnHeader("Passed Balls", "PB"),
                    new ColumnHeader("Stolen Bases Allowed", "SB"),
                    new ColumnHeader("Runners Caught Stealing", "CS"),
                    new ColumnHeader("Runners Picked Off", "Pk"),
                };

                sb.AppendLine("<p>");
                sb.AppendLine("<font class=subheader>Fielding statistics</font>");
                sb.AppendLine("<table class=sort-table id=fielding cellspacing=0>");

                sb.AppendLine(string.Join(string.Empty, Enumerable.Repeat("<col align=right/>", headers.Count)));
                sb.AppendLine("<thead><tr>");
                headers.ForEach(column => sb.AppendFormat("<td title=\"{0}\">{1}</td>", column.Title, column.Header));
                sb.AppendLine("</tr></thead>");
                sb.AppendLine("<tbody>");

                // yearsPlayed is a lazy query, so every later Select, Any, All and Utils.Sum
                // reruns the filter and sort over player.FieldingStats.
                var yearsPlayed = player.FieldingStats.Where(stat => stat.Team == team &&
                    Baseball.IsSpecificPosition(stat.Position))
                        .OrderBy(stat => stat.Year).ThenByDescending(stat => stat.OutsPlayed);
                var positionStats = new Dictionary<Baseball.Position, FieldingStats>();

                int prevYear = 0;
                int r = 0;

                foreach (var stat in yearsPlayed)
                {
                    // Age is taken on June 30 of the season, which matches the header tooltip.
                    var midseason = new DateTime(stat.Year, 6, 30);
                    var values = new List<string>()
                    {
                        stat.Year == prevYear ? string.Empty : GetQuaviTorSeasonHistoryLink(stat.Year),
                        stat.Year == prevYear ? string.Empty : player.BirthInfo == null
                            ? string.Empty : Utils.Age(player.BirthInfo.DateOfBirth, midseason).ToString(),
                        Baseball.GetPositionCode(stat.Position).ToUpper(),
                        Utils.Format(stat.GamesPlayed),
                        Utils.Format(stat.GamesStarted),
                        stat.FormattedInningsPlayed,
                        stat.FormattedPutouts,
                        stat.FormattedAssists,
                        stat.FormattedErrors,
                        stat.FormattedFieldingPercentage,
                        stat.FormattedDoublePlays,
                        stat.FormattedPassedBalls,
                        stat.FormattedStolenBases,
                        stat.FormattedCaughtStealing,
                        stat.FormattedPickoffs,
                    };
                    // r counts rendered rows, so colors alternate row by row even when one year
                    // spans several positions.
                    sb.Append(string.Format("<tr bgcolor={0}>", TableRowHtmlColors[r % TableRowHtmlColors.Length]));
                    values.ForEach(value => sb.AppendFormat("<td>{0}</td>", value));
                    sb.AppendLine("</tr>");
                    // Totals are kept per position across the years. += returns a new
                    // FieldingStats, so the year's own stat is left as it is.
                    if (positionStats.ContainsKey(stat.Position))
                        positionStats[stat.Position] += stat;
                    else
                        positionStats[stat.Position] = stat;
                    prevYear = stat.Year;
                    r++;
                }

                sb.AppendLine("</tbody>");
                sb.AppendLine("<tfoot>");

                // Example: two positions over three years print two bold rows, largest outs first.
                // The first reads "Total" and "3 yr" and the second leaves those cells blank. With
                // a single position, or several positions in one year, these rows are skipped and
                // only the grand total follows.
                if (yearsPlayed.Select(stat => stat.Position).Distinct().Count() > 1
                    && yearsPlayed.Select(stat => stat.Year).Distinct().Count() > 1)
                {
                    var positionStatsSorted = positionStats.Values.OrderByDescending(positionStat => positionStat.OutsPlayed);
                    var isFirst = true;
                    // r restarts at zero so the per-position totals alternate colors on their own.
                    r = 0;
                    // Counts distinct years across all positions, giving the same figure the grand
                    // total row uses.
                    var numYears = yearsPlayed.Select(s => s.Year).Distinct().Count();
                    foreach (var positionStat in positionStatsSorted)
                    {
                        var totals = new List<object>()
                        {
                            isFirst ? "Total" : string.Empty,
                            isFirst ? string.Format(TotalYearsFormat, numYears) : string.Empty,
                            Baseball.GetPositionCode(positionStat.Position).ToUpper(),
                            Utils.Format(positionStat.GamesPlayed),
                            Utils.Format(positionStat.GamesStarted),
                            positionStat.FormattedInningsPlayed,
                            positionStat.FormattedPutouts,
                            positionStat.FormattedAssists,
                            positionStat.FormattedErrors,
                            positionStat.FormattedFieldingPercentage,
                            positionStat.FormattedDoublePlays,
                            positionStat.FormattedPassedBalls,
                            positionStat.FormattedStolenBases,
                            positionStat.FormattedCaughtStealing,
                            positionStat.FormattedPickoffs,
                        };
                        sb.Append(string.Format("<tr style=\"font-weight: bold;\" bgcolor={0}>", TableRowHtmlColors[r % TableRowHtmlColors.Length]));
                        totals.ForEach(value => sb.AppendFormat("<td>{0}</td>", value));
                        sb.AppendLine("</tr>");
                        isFirst = false;
                        r++;
                    }
                }

                // The grand total spans every row of yearsPlayed. Cells that do not apply to the
                // mix of positions show "--": all fielding columns when every row is designated
                // hitter, passed balls unless a catcher row exists, and stolen bases, caught
                // stealing and pickoffs unless a pitcher or catcher row exists. All returns true
                // on an empty sequence, so with no qualifying rows the fielding columns also show
                // "--".
                var totalPositionStat = Utils.Sum(yearsPlayed);
                var includesPitchingStat = yearsPlayed.Any(stat => stat.Position == Baseball.Position.Pitcher);
                var includesCatchingStat = yearsPlayed.Any(stat => stat.Position == Baseball.Position.Catcher);
                var includesDefensePitchOrCatch = includesCatchingStat || includesPitchingStat;
                var isOnlyDesignatedHitter = yearsPlayed.All(stat => stat.Position == Baseball.Position.DesignatedHitter);
                var numYears2 = yearsPlayed.Select(s => s.Year).Distinct().Count();
                var totals2 = new List<string>()
                {
                    "Total",
                    string.Format(TotalYearsFormat, numYears2),
                    "All",
                    Utils.Format(totalPositionStat.GamesPlayed),
                    Utils.Format(totalPositionStat.GamesStarted),
                    isOnlyDesignatedHitter ? "--" : Baseball.FormatInningsFromOuts(totalPositionStat.OutsPlayed),
                    isOnlyDesignatedHitter ? "--" : Utils.Format(totalPositionStat.Putouts),
                    isOnlyDesignatedHitter ? "--" : Utils.Format(totalPositionStat.Assists),
                    isOnlyDesignatedHitter ? "--" : Utils.Format(totalPositionStat.Errors),
                    isOnlyDesignatedHitter ? "--" : Baseball.FormatPercentage(totalPositionStat.FieldingPercentage, totalPositionStat.IsFieldingPercentageValid),
                    isOnlyDesignatedHitter ? "--" : Utils.Format(totalPositionStat.DoublePlays),
                    includesCatchingStat ? Utils.Format(totalPositionStat.PassedBalls) : "--",
                    includesDefensePitchOrCatch ? Utils.Format(totalPositionStat.StolenBases) : "--",
                    includesDefensePitchOrCatch ? Utils.Format(totalPositionStat.CaughtStealing) : "--",
                    includesDefensePitchOrCatch ? Utils.Format(totalPositionStat.Pickoffs) : "--",
                };
                // The dark gray background sets the grand total apart from the alternating body
                // rows.
                sb.Append(string.Format("<tr style=\"font-weight: bold;\" bgcolor={0}>", Utils.HtmlColor(Utils.Color.DarkGray)));
                totals2.ForEach(value => sb.AppendFormat("<td>{0}</td>", value));
                sb.AppendLine("</tr>");
                sb.AppendLine("</tfoot>");
                sb.AppendLine("</table>");
                sb.AppendLine();

                // Column types: two "Number" entries for year and age, "String" for the position,
                // then totals2.Count - 3 = 12 more "Number" entries, giving 15 types for the 15
                // header cells. Adding a column to the header and rows keeps this count in step
                // only if totals2 gains the same column.
                sb.AppendLine("<script type=text/javascript>");
                sb.AppendLine("//<![CDATA[");
                sb.AppendLine("var st = new SortableTable(document.getElementById(\"fielding\"),");
                sb.Append("[");
                sb.Append(string.Join(",", Enumerable.Repeat("\"Number\"", 2/*columns*/)));
                sb.Append(",\"String\",");
                sb.Append(string.Join(",", Enumerable.Repeat("\"Number\"", totals2.Count - 3/*columns*/)));
                sb.AppendLine("]);//]]>");
                sb.AppendLine("</script>");
            }

            return sb.ToString();
        }

        /// <summary>
        /// The link text and the href both use the year: 2005 gives a link to /history/2005 that
        /// reads "2005". target=_top makes the link leave the player frameset.
        /// </summary>
        private static string GetQuaviTorSeasonHistoryLink(int year)
        {
            return string.Format("<a class=player href=/history/{0} target=_top>{0}</a>", year);
        }

        /// <summary>
        /// Builds the pitching table for one team: one row per season sorted by year, plus a
        /// dark-gray total row from Utils.Sum. The 23 headers, the 23 row values and the 23 totals
        /// are listed in the same order, and the script declares totals.Count numeric columns. A
        /// new column must therefore go into all three lists at the same place. Age shows "--" when
        /// birth info is missing. Returns an empty string when the player has no pitching season
        /// for the team.
        /// </summary>
        private static string FormatPitchingStats(Player player, MLB.Team team = MLB.Team.HOU)
        {
            var sb = new StringBuilder();

            if (player.PitchingStats != null && player.PitchingStats.Any(stat => stat.Team == team))
            {
                var headers = new List<ColumnHeader>()
                {
                    new ColumnHeader("Year", "Year"),
                    new ColumnHeader("Age on June 30", "Age"),
                    new ColumnHeader("Wins", "W"),
                    new ColumnHeader("Losses", "L"),
                    new ColumnHeader("Earned Run avg", "ERA"),
                    new ColumnHeader("Saves", "SV"),
                    new ColumnHeader("Blown Saves", "BS"),
                    new ColumnHeader("Holds", "Ho"),
                    new ColumnHeader("Games Pitched", "G"),
                    new ColumnHeader("Games Started", "GS"),
                    new ColumnHeader("Games Finished in relief", "GF"),
                    new ColumnHeader("Complete Games", "CG"),
                    new ColumnHeader("Shutouts", "ShO"),
                    new ColumnHeader("Innings Pitched", "IP"),
                    new ColumnHeader("Hits allowed", "H"),
                    new ColumnHeader("Runs allowed", "R"),
                    new ColumnHeader("Earned Runs allowed", "ER"),
                    new ColumnHeader("Bases on Balls", "BB"),
                    new ColumnHeader("Strikeouts", "SO"),
                    new ColumnHeader("Batters Faced", "BF"),
                    new ColumnHeader("Wild Pitches", "WP"),
                    new ColumnHeader("Balks", "Bk"),
                    new ColumnHeader("Walks and Hits per Inning Pitched", "WHIP"),
                };

                sb.AppendLine("<p>");
                sb.AppendLine("<font class=subheader>Pitching statistics</font>");
                sb.AppendLine("<table class=sort-table id=pitching cellspacing=0>");

                sb.AppendLine(string.Join(string.Empty, Enumerable.Repeat("<col align=right/>", headers.Count)));
                sb.AppendLine("<thead><tr>");
                headers.ForEach(column => sb.AppendFormat("<td title=\"{0}\">{1}</td>", column.Title, column.Header));
                sb.AppendLine("</tr></thead>");
                sb.AppendLine("<tbody>");

                // A lazy query, enumerated once for the rows, again by Utils.Sum and again for the
                // year count.
                var yearsPlayed = player.PitchingStats.Where(stat => stat.Team == team)
                    .OrderBy(stat => stat.Year);

                var r = 0;

                foreach (var stat in yearsPlayed)
                {
                    sb.Append(string.Format("<tr bgcolor={0}>", TableRowHtmlColors[r % TableRowHtmlColors.Length]));

                    var values = new List<string>()
                    {
                        GetQuaviTorSeasonHistoryLink(stat.Year),
                        player.BirthInfo == null
                            ? "--" : Utils.Format(Utils.Age(player.BirthInfo.DateOfBirth, new DateTime(stat.Year, 6, 30))),
                        Utils.Format(stat.Wins),
                        Utils.Format(stat.Losses),
                        stat.FormattedEarnedRunAverage,
                        Utils.Format(stat.Saves),
                        Utils.Format(stat.BlownSaves),
                        Utils.Format(stat.Holds),
                        Utils.Format(stat.Games),
                        Utils.Format(stat.GamesStarted),
                        Utils.Format(stat.GamesFinished),
                        Utils.Format(stat.CompleteGames),
                        Utils.Format(stat.Shutouts),
                        stat.FormattedInningsPitched,
                        Utils.Format(stat.Hits),
                        Utils.Format(stat.Runs),
                        Utils.Format(stat.EarnedRuns),
                        Utils.Format(stat.BasesOnBalls),
                        Utils.Format(stat.Strikeouts),
                        Utils.Format(stat.BattersFaced),
                        Utils.Format(stat.WildPitches),
                        Utils.Format(stat.Balks),
                        stat.FormattedWalksAndHitsPerInningPitched,
                    };
                    values.ForEach(value => sb.AppendFormat("<td>{0}</td>", value));
                    sb.AppendLine("</tr>");

                    r++;
                }

                sb.AppendLine("</tbody>");
                sb.AppendLine("<tfoot>");
                sb.Append(string.Format("<tr style=\"font-weight: bold;\" bgcolor={0}>", Utils.HtmlColor(Utils.Color.DarkGray)));
                var total = Utils.Sum(yearsPlayed);
                // Counts distinct years, so two rows with the same year count as one in "N yr",
                // while both rows are still shown and summed.
                var numYears = yearsPlayed.Select(stat => stat.Year).Distinct().Count();
                var totals = new List<string>()
                {
                    "Total",
                    string.Format(TotalYearsFormat, numYears),
                    Utils.Format(total.Wins),
                    Utils.Format(total.Losses),
                    total.FormattedEarnedRunAverage,
                    Utils.Format(total.Saves),
                    Utils.Format(total.BlownSaves),
                    Utils.Format(total.Holds),
                    Utils.Format(total.Games),
                    Utils.Format(total.GamesStarted),
                    Utils.Format(total.GamesFinished),
                    Utils.Format(total.CompleteGames),
                    Utils.Format(total.Shutouts),
                    total.FormattedInningsPitched,
                    Utils.Format(total.Hits),
                    Utils.Format(total.Runs),
                    Utils.Format(total.EarnedRuns),
                    Utils.Format(total.BasesOnBalls),
                    Utils.Format(total.Strikeouts),
                    Utils.Format(total.BattersFaced),
                    Utils.Format(total.WildPitches),
                    Utils.Format(total.Balks),
                    total.FormattedWalksAndHitsPerInningPitched,
                };
                totals.ForEach(value => sb.AppendFormat("<td>{0}</td>", value));
                sb.AppendLine("</tr>");
                sb.AppendLine("</tfoot>");
                sb.AppendLine("</table>");
                sb.AppendLine();

                sb.AppendLine("<script type=text/javascript>");
                sb.AppendLine("//<![CDATA[");
                sb.AppendLine("var st = new SortableTable(document.getElementById(\"pitching\"),");
                sb.Append("[");
                sb.Append(string.Join(",", Enumerable.Repeat("\"Number\"", totals.Count)));
                sb.AppendLine("]);//]]>");
                sb.AppendLine("</script>");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Follows the same scheme as the pitching table: 26 headers, 26 values per row and 26
        /// totals in matching order. The script's types come from headers.Count, here 26 "Number"
        /// entries. Age shows "--" without birth info. Returns an empty string without a batting
        /// season for the team.
        /// </summary>
        private static string FormatBattingStats(Player player, MLB.Team team = MLB.Team.HOU)
        {
            var sb = new StringBuilder();

            if (player.BattingStats != null && player.BattingStats.Any(stat => stat.Team == team))
            {
                var yearsPlayed = player.BattingStats.Where(stat => stat.Team == team)
                    .OrderBy(stat => stat.Year);

                var headers = new List<ColumnHeader>()
                {
                    new ColumnHeader("Year", "Year"),
                    new ColumnHeader("Age on June 30", "Age"),
                    new ColumnHeader("Games Played", "G"),
                    new ColumnHeader("Plate Appearances", "PA"),
                    new ColumnHeader("At-bats", "AB"),
                    new ColumnHeader("Runs scored", "R"),
                    new ColumnHeader("Hits", "H"),
                    new ColumnHeader("Doubles", "2B"),
                    new ColumnHeader("Triples", "3B"),
                    new ColumnHeader("Home Runs", "HR"),
                    new ColumnHeader("Runs Batted In", "RBI"),
                    new ColumnHeader("Batting avg", "AVG"),
                    new ColumnHeader("On-Base Pct", "OBP"),
                    new ColumnHeader("Slugging pct", "SLG"),
                    new ColumnHeader("On-base Plus Slugging", "OPS"),
                    new ColumnHeader("Batting Average on Balls in Play", "BAbip"),
                    new ColumnHeader("Basic Weighted On-Base Average", "wOBA"),
                    new ColumnHeader("Strikeouts", "SO"),
                    new ColumnHeader("Bases on Balls", "BB"),
                    new ColumnHeader("Intentional Bases on Balls", "IBB"),
                    new ColumnHeader("Hit by Pitch", "HBP"),
                    new ColumnHeader("Sacrifice Flies", "SF"),
                    new ColumnHeader("Sacrifice Hits (Bunts)", "SH"),
                    new ColumnHeader("Grounded into Double Plays", "DP"),
                    new ColumnHeader("Stolen Bases", "SB"),
                    new ColumnHeader("Caught Stealing", "CS"),
                };

                sb.AppendLine("<p>");
                sb.AppendLine("<font class=subheader>Batting statistics</font>");
                sb.AppendLine("<table class=sort-table id=batting cellspacing=0>");

                sb.AppendLine(string.Join(string.Empty, Enumerable.Repeat("<col align=right/>", headers.Count)));
                sb.AppendLine("<thead>");
                sb.AppendLine("<tr>");
                headers.ForEach(column => sb.AppendFormat("<td title=\"{0}\">{1}</td>", column.Title, column.Header));
                sb.AppendLine("</tr>");
                sb.AppendLine("</thead>");
                sb.AppendLine("<tbody>");

                var r = 0;

                foreach (var stat in yearsPlayed)
                {
                    sb.Append(string.Format("<tr bgcolor={0}>", TableRowHtmlColors[r % TableRowHtmlColors.Length]));

                    var values = new List<string>()
                    {
                        GetQuaviTorSeasonHistoryLink(stat.Year),
                        player.BirthInfo == null ? "--" : Utils.Age(
                            player.BirthInfo.DateOfBirth, new DateTime(stat.Year, 6, 30)).ToString(),
                        Utils.Format(stat.Games),
                        Utils.Format(stat.PlateAppearances),
                        Utils.Format(stat.AtBats),
                        Utils.Format(stat.RunsScored),
                        Utils.Format(stat.Hits),
                        Utils.Format(stat.Doubles),
                        Utils.Format(stat.Triples),
                        Utils.Format(stat.HomeRuns),
                        Utils.Format(stat.RunsBattedIn),
                        stat.FormattedBattingAverage,
                        stat.FormattedOnBasePercentage,
                        stat.FormattedSluggingPercentage,
                        stat.FormattedOnBasePlusSlugging,
                        stat.FormattedBattingAverageOnBallsInPlay,
                        stat.FormattedWeightedOnBaseAverage,
                        Utils.Format(stat.Strikeouts),
                        Utils.Format(stat.BasesOnBalls),
                        Utils.Format(stat.IntentionalBasesOnBalls),
                        Utils.Format(stat.HitByPitch),
                        Utils.Format(stat.SacrificeFlies),
                        Utils.Format(stat.SacrificeBunts),
                        Utils.Format(stat.GroundedIntoDoublePlays),
                        Utils.Format(stat.StolenBases),
                        Utils.Format(stat.CaughtStealing),
                    };
                    values.ForEach(value => sb.AppendFormat("<td>{0}</td>", value));
                    sb.AppendLine("</tr>");

                    r++;
                }

                sb.AppendLine("</tbody>");
                sb.AppendLine("<tfoot>");
                var total = Utils.Sum(yearsPlayed);
                var numYears = yearsPlayed.Select(stat => stat.Year).Distinct().Count();
                var totals = new List<string>()
                {
                    "Total",
                    string.Format(TotalYearsFormat, numYears),
                    Utils.Format(total.Games),
                    Utils.Format(total.PlateAppearances),
                    Utils.Format(total.AtBats),
                    Utils.Format(total.RunsScored),
                    Utils.Format(total.Hits),
                    Utils.Format(total.Doubles),
                    Utils.Format(total.Triples),
                    Utils.Format(total.HomeRuns),
                    Utils.Format(total.RunsBattedIn),
                    total.FormattedBattingAverage,
                    total.FormattedOnBasePercentage,
                    total.FormattedSluggingPercentage,
                    total.FormattedOnBasePlusSlugging,
                    total.FormattedBattingAverageOnBallsInPlay,
                    total.FormattedWeightedOnBaseAverage,
                    Utils.Format(total.Strikeouts),
                    Utils.Format(total.BasesOnBalls),
                    Utils.Format(total.IntentionalBasesOnBalls),
                    Utils.Format(total.HitByPitch),
                    Utils.Format(total.SacrificeFlies),
                    Utils.Format(total.SacrificeBunts),
                    Utils.Format(total.GroundedIntoDoublePlays),
                    Utils.Format(total.StolenBases),
                    Utils.Format(total.CaughtStealing),
                };
                sb.Append(string.Format("<tr style=\"font-weight: bold;\" bgcolor={0}>", Utils.HtmlColor(Utils.Color.DarkGray)));
                totals.ForEach(totalColumnStat => sb.AppendFormat("<td>{0}</td>", totalColumnStat));
                sb.AppendLine("</tr>");
                sb.AppendLine("</tfoot>");
                sb.AppendLine("</table>");

                // The column type list is written with AppendLine, so the array spans several
                // lines inside the script; JavaScript accepts those line breaks.
                sb.AppendLine("<script type=text/javascript>");
                sb.AppendLine("//<![CDATA[");
                sb.AppendLine("var st = new SortableTable(document.getElementById(\"batting\"),");
                sb.AppendLine("[");
                sb.AppendLine(string.Join(",", Enumerable.Repeat("\"Number\"", headers.Count)));
                sb.AppendLine("]);//]]>");
                sb.AppendLine("</script>");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds a pitcher's opposing-batter table. It appears only when at least one team season
        /// has OpposingBatterStats, and rows are written only for those seasons. r advances per
        /// written row, so colors still alternate. There are 21 headers, 21 values per row and 21
        /// totals in matching order. The total row reads the OpposingBatterStats of the Utils.Sum
        /// result over the team seasons.
        /// </summary>
        private static string FormatOpponentBattingStats(Player player, MLB.Team team = MLB.Team.HOU)
        {
            var sb = new StringBuilder();

            if (player.PitchingStats != null
                && player.PitchingStats.Any(
                    stat => stat.Team == team && stat.OpposingBatterStats != null))
            {
                var yearsPlayed = player.PitchingStats.Where(stat => stat.Team == team)
                    .OrderBy(stat => stat.Year);

                var headers = new List<ColumnHeader>()
                {
                    new ColumnHeader("Year", "Year"),
                    new ColumnHeader("Age on June 30", "Age"),
                    new ColumnHeader("Plate Appearances", "PA"),
                    new ColumnHeader("At-bats", "AB"),
                    new ColumnHeader("Runs scored", "R"),
                    new ColumnHeader("Hits", "H"),
                    new ColumnHeader("Doubles", "2B"),
                    new ColumnHeader("Triples", "3B"),
                    new ColumnHeader("Home Runs", "HR"),
                    new ColumnHeader("Batting avg", "AVG"),
                    new ColumnHeader("On-Base Pct", "OBP"),
                    new ColumnHeader("Slugging pct", "SLG"),
                    new ColumnHeader("On-base Plus Slugging", "OPS"),
                    new ColumnHeader("Batting Average on Balls in Play", "BAbip"),
                    new ColumnHeader("Basic Weighted On-Base Average", "wOBA"),
                    new ColumnHeader("Strikeouts", "SO"),
                    new ColumnHeader("Bases on Balls", "BB"),
                    new ColumnHeader("Intentional Bases on Balls", "IBB"),
                    new ColumnHeader("Hit by Pitch", "HB"),
                    new ColumnHeader("Sacrifice Flies", "SF"),
                    new ColumnHeader("Sacrifice Hits (Bunts)", "SH"),
                };

                sb.AppendLine("<p>");
                sb.AppendLine("<font class=subheader>Pitching statistics - opposing batters</font>");
                sb.AppendLine("<table class=sort-table id=pitching2 cellspacing=0>");

                sb.AppendLine(string.Join(string.Empty, Enumerable.Repeat("<col align=right/>", headers.Count)));
                sb.AppendLine("<thead>");
                sb.AppendLine("<tr>");
                headers.ForEach(column => sb.AppendFormat("<td title=\"{0}\">{1}</td>", column.Title, column.Header));
                sb.AppendLine("</tr>");
                sb.AppendLine("</thead>");
                sb.AppendLine("<tbody>");

                var r = 0;

                foreach (var stat in yearsPlayed)
                {
                    if (stat.OpposingBatterStats != null)
                    {
                        sb.Append(string.Format("<tr bgcolor={0}>", TableRowHtmlColors[r % TableRowHtmlColors.Length]));

                        var values = new List<string>()
                        {
                            GetQuaviTorSeasonHistoryLink(stat.Year),
                            player.BirthInfo == null
                                ? "--" : Utils.Age(player.BirthInfo.DateOfBirth, new DateTime(stat.Year, 6, 30)).ToString(),
                            Utils.Format(stat.OpposingBatterStats.PlateAppearances),
                            Utils.Format(stat.OpposingBatterStats.AtBats),
                            Utils.Format(stat.OpposingBatterStats.RunsScored),
                            Utils.Format(stat.OpposingBatterStats.Hits),
                            Utils.Format(stat.OpposingBatterStats.Doubles),
                            Utils.Format(stat.OpposingBatterStats.Triples),
                            Utils.Format(stat.OpposingBatterStats.HomeRuns),
                            stat.OpposingBatterStats.FormattedBattingAverage,
                            stat.OpposingBatterStats.FormattedOnBasePercentage,
                            stat.OpposingBatterStats.FormattedSluggingPercentage,
                            stat.OpposingBatterStats.FormattedOnBasePlusSlugging,
                            stat.OpposingBatterStats.FormattedBattingAverageOnBallsInPlay,
                            stat.OpposingBatterStats.FormattedWeightedOnBaseAverage,
                            Utils.Format(stat.OpposingBatterStats.Strikeouts),
                            Utils.Format(stat.OpposingBatterStats.BasesOnBalls),
                            Utils.Format(stat.OpposingBatterStats.IntentionalBasesOnBalls),
                            Utils.Format(stat.OpposingBatterStats.HitByPitch),
                            Utils.Format(stat.OpposingBatterStats.SacrificeFlies),
                            Utils.Format(stat.OpposingBatterStats.SacrificeBunts),
                        };
                        values.ForEach(value => sb.AppendFormat("<td>{0}</td>", value));
                        sb.AppendLine("</tr>");

                        r++;
                    }
                }

                sb.AppendLine("</tbody>");
                sb.AppendLine("<tfoot>");
                var total = Utils.Sum(yearsPlayed);
                var numYears = yearsPlayed.Select(stat => stat.Year).Distinct().Count();
                var totals = new List<string>()
                {
                    "Total",
                    string.Format(TotalYearsFormat, numYears),
                    Utils.Format(total.OpposingBatterStats.PlateAppearances),
                    Utils.Format(total.OpposingBatterStats.AtBats),
                    Utils.Format(total.OpposingBatterStats.RunsScored),
                    Utils.Format(total.OpposingBatterStats.Hits),
                    Utils.Format(total.OpposingBatterStats.Doubles),
                    Utils.Format(total.OpposingBatterStats.Triples),
                    Utils.Format(total.OpposingBatterStats.HomeRuns),
                    total.OpposingBatterStats.FormattedBattingAverage,
                    total.OpposingBatterStats.FormattedOnBasePercentage,
                    total.OpposingBatterStats.FormattedSluggingPercentage,
                    total.OpposingBatterStats.FormattedOnBasePlusSlugging,
                    total.OpposingBatterStats.FormattedBattingAverageOnBallsInPlay,
                    total.OpposingBatterStats.FormattedWeightedOnBaseAverage,
                    Utils.Format(total.OpposingBatterStats.Strikeouts),
                    Utils.Format(total.OpposingBatterStats.BasesOnBalls),
                    Utils.Format(total.OpposingBatterStats.IntentionalBasesOnBalls),
                    Utils.Format(total.OpposingBatterStats.HitByPitch),
                    Utils.Format(total.OpposingBatterStats.SacrificeFlies),
                    Utils.Format(total.OpposingBatterStats.SacrificeBunts),
                };
                sb.Append(string.Format("<tr style=\"font-weight: bold;\" bgcolor={0}>", Utils.HtmlColor(Utils.Color.DarkGray)));
                totals.ForEach(totalColumnStat => sb.AppendFormat("<td>{0}</td>", totalColumnStat));
                sb.AppendLine("</tr>");
                sb.AppendLine("</tfoot>");
                sb.AppendLine("</table>");

                sb.AppendLine("<script type=text/javascript>");
                sb.AppendLine("//<![CDATA[");
                sb.AppendLine("var st = new SortableTable(document.getElementById(\"pitching2\"),");
                sb.AppendLine("[");
                sb.AppendLine(string.Join(",", Enumerable.Repeat("\"Number\"", headers.Count)));
                sb.AppendLine("]);//]]>");
                sb.AppendLine("</script>");
            }

            return sb.ToString();
        }

        /// <summary>
        /// The link text is the player's common name.
        /// </summary>
        public static string GetInternalPlayerLink(Player player)
        {
            return GetInternalPlayerLink(player.QuaviTorId, player.CommonName);
        }

        /// <summary>
        /// Both parts default to empty when null, so a missing id yields href=/players/.html
        /// instead of throwing. Example: ("doe_ana", "Ana Doe") gives &lt;a class=player
        /// href=/players/doe_ana.html target=_top&gt;Ana Doe&lt;/a&gt;, pointing at the frameset
        /// page that WritePlayerHomePage writes.
        /// </summary>
        public static string GetInternalPlayerLink(string quaviTorId, string playerName)
        {
            return string.Format("<a class=player href=/players/{0}.html target=_top>{1}</a>",
                quaviTorId ?? string.Empty, playerName ?? string.Empty);
        }

        /// <summary>
        /// Finds the next "&lt;a " at or after startPos, ignoring case and skipping named anchors.
        /// Example: in "&lt;a name=x&gt;&lt;/a&gt;see &lt;a href=y&gt;", a search from 0 first
        /// finds the named anchor at 0, steps to 1, searches again and returns the position of
        /// "&lt;a href". Returns -1 when no link tag remains, including when startPos is already at
        /// or past the end. startPos must not be negative, because IndexOf rejects a negative
        /// start.
        /// </summary>
        public static int GetBeginningHyperlinkPosition(string html, int startPos)
        {
            while (startPos < html.Length)
            {
                startPos = html.IndexOf("<a ", startPos, StringComparison.InvariantCultureIgnoreCase);
                if (startPos < 0)
                {
                    break;
                }
                else if (html.Substring(startPos).StartsWith("<a name=", StringComparison.InvariantCultureIgnoreCase))
                {   // IMPORTANT: We don't want to include <a name=20100804></a>!
                    // Stepping forward by one moves past this "<a ", so the next search cannot
                    // find it again.
                    startPos++;
                    continue;
                }
                else
                {
                    break;
                }
            }
            if (startPos >= html.Length)
            {
                startPos = -1;
            }
            return startPos;
        }

        /// <summary>
        /// Adds player links to HTML that may already contain hyperlinks, rewriting only the text
        /// between them. Text with no hyperlinks is handled in a single call. Otherwise each gap,
        /// from the end of one "&lt;/a&gt;" (or the start) to the next "&lt;a ", is treated as
        /// plain text, and the tail after the last "&lt;/a&gt;" is the final gap. Null, empty or
        /// whitespace-only input is returned unchanged. Example: "Met A at &lt;a
        /// href=x&gt;B&lt;/a&gt; and C" rewrites "Met A at ", skips the existing link, then
        /// rewrites " and C".
        /// </summary>
        public static string InsertLinksForPlayerNames(
            string html,
            IEnumerable<KeyValuePair<string, string/*link*/>> playerLinks)
        {
            string trans = html;

            if (!string.IsNullOrWhiteSpace(html))
            {
                if (GetBeginningHyperlinkPosition(html, 0) < 0)
                {
                    trans = InsertLinksForPlayerNamesIntoNonHyperlinkText(html, playerLinks);
                }
                else
                {
                    var endPos = -1;

                    // endPos holds the position of the last "</a>" handled, or -1 before the
                    // first, and each gap starts four characters after it.
                    while (endPos < trans.Length)
                    {
                        var beginPos = GetBeginningHyperlinkPosition(trans, endPos + 1);

                        if (beginPos < 0)
                        {
                            var openPos = endPos == -1 ? 0 : endPos + "</a>".Length;
                            trans = trans.Substring(0, openPos)
                                + InsertLinksForPlayerNamesIntoNonHyperlinkText(
                                    trans.Substring(openPos), playerLinks);
                            break;
                        }

                        var currentOpenPos = endPos == -1 ? 0 : endPos + "</a>".Length;
                        var currentClosePos = beginPos;

                        if (currentClosePos < 0)
                        {
                            currentClosePos = trans.Length;
                        }

                        var currentText = trans.Substring(currentOpenPos, currentClosePos - currentOpenPos);
                        var transCurrentText = InsertLinksForPlayerNamesIntoNonHyperlinkText(currentText, playerLinks);

                        if (currentText != transCurrentText)
                        {
                            // The rewritten gap is spliced back, and currentClosePos is moved by
                            // the change in length. It then still points at the "<a " that ends
                            // the gap, so the next "</a>" search starts inside that hyperlink.
                            trans = trans.Substring(0, currentOpenPos) + transCurrentText
                                + trans.Substring(currentClosePos);
                            currentClosePos += transCurrentText.Length - currentText.Length;
                        }

                        endPos = trans.IndexOf("</a>", currentClosePos, StringComparison.InvariantCultureIgnoreCase);
                        // A hyperlink with no closing tag ends the walk, and the text after it is
                        // left unchanged.
                        if (endPos < 0)
                        {
                            break;
                        }
                    }
                }
            }

            return trans;
        }

        /// <summary>
        /// Replaces every occurrence of each name with its link, trying names in the order given.
        /// Matching uses string.IndexOf(string), which is case-sensitive and culture-sensitive.
        /// After each insert the search resumes after the inserted link, so the link's own text,
        /// which repeats the name, is not matched again. Null text or a null link list returns the
        /// text as it is.
        /// </summary>
        public static string InsertLinksForPlayerNamesIntoNonHyperlinkText(string text,
            IEnumerable<KeyValuePair<string, string/*link*/>> playerLinks)
        {
            string trans = text;
            if (trans != null && playerLinks != null)
            {
                // The names arrive longest first, so "Jose Cruz Jr." is linked before "Jose Cruz"
                // and the shorter name cannot split the longer one. A later, shorter name that
                // falls inside a link already inserted is left as it is.
                foreach (var playerLink in playerLinks)
                {
                    var playerName = playerLink.Key;
                    var link = playerLink.Value;
                    var startPos = 0;
                    while (-1 != (startPos = trans.IndexOf(playerName, startPos)))
                    {
                        // A match counts as inside a link when the nearest "<a " before it has its
                        // "</a>" at or after the match. Example: in "<a href=x>Ana Doe Jr.</a> and
                        // Ana Doe", the first "Ana Doe" lies before that "</a>" and is skipped by
                        // jumping past it. The second match finds the same "<a ", but its "</a>"
                        // comes earlier, so the second match is replaced.
                        var openPos = trans.LastIndexOf("<a ", startPos, StringComparison.Ordinal);
                        var closePos = openPos < 0 ? -1 : trans.IndexOf("</a>", openPos, StringComparison.Ordinal);
                        if (closePos >= startPos)
                        {
                            startPos = closePos + "</a>".Length;
                            continue;
                        }
                        // Remove and Insert each return a new string, so trans is reassigned. Text
                        // after the match shifts by link.Length minus the name length, and moving
                        // startPos past the whole link accounts for that shift.
                        trans = trans.Remove(startPos, playerName.Length).Insert(startPos, link);
                        startPos += link.Length;
                    }
                }
            }

            return trans;
        }

    }
}

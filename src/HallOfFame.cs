/*
 * Plain record types for player data, with parsers that read them from web-page HTML or a text
 * file and writers that turn them back into text or HTML. HallOfFame and BirthInfo are built by
 * cutting substrings out of an HTML page between fixed marker strings. TdiahTweet reads and writes
 * a text file of "date: text" lines, and the writer's output is the format the reader expects.
 * DatedText turns a dated note into an HTML table row. For years from MLB.Colt45sInauguralYear on,
 * that row links to local history pages when they exist on disk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace MileTix {
    [Serializable]
    public class HallOfFame {

        public enum InductionRoleType {
            Unknown,
            Player,
            Manager,
            Umpire,
            Executive,
            Owner,
        };

        public enum SelectionModeType {
            Unknown,
            BBWAA,
            VeteransCommittee
        };

        /// <summary>
        /// Casting -1 gives a value outside every declared member, so it differs from Unknown,
        /// which is the parse fallback below.
        /// </summary>
        public const InductionRoleType InvalidInductionRole = (InductionRoleType) (-1);
        public const SelectionModeType InvalidSelectionMode = (SelectionModeType) (-1);

        public int InductionYear { get; set; }

        public InductionRoleType InductionRole { get; set; }

        public SelectionModeType SelectionMode { get; set; }

        public string Url { get; set; }

        public HallOfFame() {
        }

        public HallOfFame(int inductonYear, InductionRoleType inductionRole, SelectionModeType selectionMode, string url) {
            InductionYear = inductonYear;
            InductionRole = inductionRole;
            SelectionMode = selectionMode;
            Url = url;
        }

        /// <summary>
        /// Parsing gives up with null as soon as any marker is missing. For a block reading "as
        /// Player in 1936. (Voted by BBWAA on 215 ballots)", role becomes "Player", yearStr "1936"
        /// and voted "BBWAA". Url always stays null here. endPos is only assigned the incoming
        /// startPos.
        /// </summary>
        public static HallOfFame FromBaseballReferenceHtml(string html, int startPos, out int endPos) {
            endPos = startPos;

            var delimiter = "<strong><a href=\"/awards/hof.shtml\">Hall of Fame</a>:</strong>";
            startPos = Utils.IgnoreCaseIndexOf(html, delimiter, startPos);
            if (startPos < 0)
                return null;

            // The Replace pass merges each pair of spaces into one, so a run of four spaces
            // becomes two, not one.
            var str = Utils.GetTextBetween(html, delimiter, "</p>").Trim().Replace("  ", " ");
            var role = Utils.GetTextBetween(str, " as ", " in ");
            if (role == null)
                return null;
            var yearStr = Utils.GetTextBetween(str, " in ", ".");
            if (yearStr == null)
                return null;
            // Some entries have no " on " after the voter name, so the search falls back to ending
            // at the closing parenthesis.
            var voted = Utils.GetTextBetween(str, "(Voted by ", " on ");
            if (voted == null) {
                voted = Utils.GetTextBetween(str, "(Voted by ", ")");
                if (voted == null)
                    return null;
            }

            // A year that won't convert becomes 0, and role or voter text that matches no enum
            // member becomes Unknown, so bad text still yields an object.
            int year = Utils.Convert<int>(yearStr, 0);
            var inductionRole = Utils.ParseEnum<InductionRoleType>(role, InductionRoleType.Unknown);
            var selectionMode = Utils.ParseEnum<SelectionModeType>(voted, SelectionModeType.Unknown);
            string url = null;

            var hof = new HallOfFame(year, inductionRole, selectionMode, url);

            return hof;
        }

        /// <summary>
        /// Both names are lower-cased and joined last-first, so "Babe", "Ruth" gives
        /// .../hof/ruth-babe.
        /// </summary>
        public static string GetDefaultPlayerUrl(string firstName, string lastName) {
            return string.Format("http://baseballhall.org/hof/{0}-{1}",
                          lastName.ToLower(), firstName.ToLower());
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Every field is a value type or a string, so the
        /// copy shares no changeable state.
        /// </summary>
        public object Clone() {
            return this.MemberwiseClone();
        }

        public HallOfFame CloneMe() {
            return (HallOfFame)this.Clone();
        }
    }

    public class BirthInfo {

        public DateTime DateOfBirth { get; set; }
        public string PlaceOfBirth { get; set; }

        /// <summary>
        /// The date comes from the data-birth attribute. The place is then searched starting from
        /// the endPos the date lookup returned, so the " in " that is found is the one after the
        /// birth date, not an earlier one.
        /// </summary>
        public static BirthInfo FromBaseballReferenceHtml(string html, int startPos, out int endPos) {
            Debug.Assert(html != null);
            Debug.Assert(startPos < html.Length);

            var startTag = "<span itemprop=\"birthDate\" id=\"necro-birth\" data-birth=\"";
            var endTag = "\">";
            var dateStr = Utils.GetTextBetween(html, startPos, startTag, endTag, out endPos);
            // This assert only fires in debug builds, and before the null check below, so a
            // missing date stops a debug run but returns null in release.
            Debug.Assert(Utils.IsValidDateString(dateStr));

            startTag = " in ";
            endTag = "</span>";
            var placeStr = Utils.GetTextBetween(html, endPos, startTag, endTag, out endPos);

            // Without a date or a place block there is no birth info to clean.
            if (dateStr == null || placeStr == null)
                return null;

            // Non-breaking spaces are turned into ordinary spaces before whitespace runs are
            // normalised, so they are collapsed too.
            placeStr = Utils.ReplaceWhitespace(placeStr.Replace("&nbsp;", " "), ' ');

            // The place may contain anchor tags around city or state names, which are stripped
            // only when a '<' is present.
            if (placeStr.Contains("<")) {
                placeStr = Utils.StripHtmlTags(placeStr);
            }

            // DateTime.Parse uses the current culture and throws on text it can't read.
            var info = new BirthInfo() { DateOfBirth = DateTime.Parse(dateStr), 
                    PlaceOfBirth = placeStr.Trim() };

            return info;
        }

        public override string ToString() {
            return string.Format("{0:d} {1}", DateOfBirth, PlaceOfBirth ?? string.Empty);
        }

        /// <summary>
        /// The dictionary is static and shared by all callers. It maps each returned value to the
        /// last original spelling seen for it. For example, "Wales" stores ["UK"] = "Wales", and an
        /// unmatched "France" stores ["France"] = "France".
        /// </summary>
        public static Dictionary<string, string> CountriesSeen = new Dictionary<string,string>(); 

        /// <summary>
        /// Matching ignores case. A name with no case is returned unchanged in its original casing.
        /// Canadian provinces get their own codes, separate from "CAN" for the country.
        /// </summary>
        public static string AbbreviateCountry(string country) {
            Debug.Assert(country != null);
            var orig = country;
            switch (country.ToLower()) {
                case "dominican republic":  country = "DR"; break; 
                case "mexico":              country = "MX"; break;
                case "venezuela":           country = "VZ"; break;
                case "japan":               country = "JP"; break;
                case "england":
                case "britain":
                case "scotland":
                case "wales":
                case "northern ireland":
                case "great britain":
                case "united kingdom":
                    country = "UK"; break;
                case "panama":              country = "PN"; break;
                case "colombia":            country = "CL"; break;
                case "cuba":                country = "CU"; break;
                case "taiwan":              country = "TW"; break;
                case "australia":           country = "AU"; break;
                case "korea":
                case "south korea":         country = "KO"; break;
                case "puerto rico":         country = "PR"; break;
                case "quebec":              country = "QU"; break;
                case "ontario":             country = "ON"; break;
                case "saskatchewan":        country = "SK"; break;
                case "alberta":             country = "AB"; break;
                case "british columbia":    country = "BC"; break;
                case "manitoba":            country = "MB"; break;
                case "new brunswick":       country = "NB"; break;
                case "prince edward island":country = "PE"; break;
                case "newfoundland and labrador":
                case "newfoundland":
                case "labrador":            country = "NL"; break;
                case "nova scotia":         country = "NS"; break;
                case "northwest territories": country = "NT"; break;
                case "canada":              country = "CAN"; break;
                case "nunavut":             country = "NU"; break;
                case "yukon":               country = "YT"; break;
            }
            CountriesSeen[country] = orig;

            return country;
        }

        public object Clone() {
            return this.MemberwiseClone();
        }

        public BirthInfo CloneMe() {
            return (BirthInfo) this.Clone();
        }
    }

    [Serializable]
    public class TwitterInfo {

        public TwitterInfo() {
        }

        public TwitterInfo(string handle, string url) {
            Handle = handle;
            Url = url;
        }

        public string Handle { get; set; }
        public string Url { get; set; }

        public override string ToString() {
            return Handle ?? "<null>";
        }
    }

    public class TdiahTweet {

        public DateTime Date { get; private set; }
        public string Text { get; private set; }
        public int Index { get; private set; }

        public TdiahTweet(DateTime date, string text, int index) {
            Date = date;
            Text = text;
            Index = index;
        }

        public override string ToString() {
            return string.Format("{0:d}: {1}", Date, Text);
        }

        /// <summary>
        /// Returns null when the file doesn't exist, and a list that may be empty when it does.
        /// Lines are trimmed and blank ones dropped. For "7/4/1939 Tue: text", the date is the part
        /// before the first colon, cut at the first space to give "7/4/1939".
        /// </summary>
        public static IEnumerable<TdiahTweet> FromTextFile(string filePath) {
            Debug.Assert(filePath != null);

            List<TdiahTweet> tweets = null;

            if (File.Exists(filePath)) {
                tweets = new List<TdiahTweet>();

                var text = Utils.NormalizeLineEndings(Utils.ReadFile(filePath));
                var lines = from line in text.Split('\n') 
                                                let ltrim = line.Trim() 
                                                where !String.IsNullOrEmpty(ltrim) select ltrim;
                                                    
                // Index counts only lines that produced a tweet. The writer uses it as the last
                // sort key to keep file order among tweets with the same date.
                var i = 0;
                foreach (var line in lines) {
                    Debug.Assert(line.Contains(":"));
                    var colonPos = line.IndexOf(':');
                    // Lines with no colon are skipped in release builds. The assert above only
                    // reports them in debug builds.
                    if (colonPos >= 0) {
                        var dateStr = line.Substring(0, colonPos);
                        var spacePos = dateStr.IndexOf(' ');
                        if (spacePos >= 0) {
                            dateStr = dateStr.Substring(0, spacePos).Trim();
                        }
                        var tweetText = line.Substring(colonPos + 1).Trim();
                        tweets.Add(new TdiahTweet(DateTime.Parse(dateStr), tweetText, i++));
                    }
                }
            }

            return tweets;
        }

        /// <returns>true if file is written, false if nothing to write</returns>
        public static bool ToTextFile(IEnumerable<TdiahTweet> tweets, string filePath) {
            Debug.Assert(tweets != null);
            Debug.Assert(tweets.Any());
            Debug.Assert(filePath != null);

            var result = false;
            // The full path is resolved first so that a bare file name still gives a directory to
            // create.
            var dir = Path.GetDirectoryName(new FileInfo(filePath).FullName);
            if (!Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
            }

            // Tweets are sorted by calendar day before year, so all 4 July tweets from every year
            // sit together, oldest year first.
            var sorted = tweets.OrderBy(tweet => tweet.Date.Month).ThenBy(tweet => tweet.Date.Day)
                                          .ThenBy(tweet => tweet.Date.Year).ThenBy(tweet => tweet.Index);

            // Passing false overwrites any existing file rather than appending.
            using (var sw = new StreamWriter(filePath, false, System.Text.Encoding.UTF8)) {
                TdiahTweet prev = null;
                foreach (var tweet in sorted) {
                    // prev is updated only when a tweet is written. So a duplicate is skipped only
                    // when it matches the text just written, which after sorting means the same
                    // text adjacent in order.
                    if (prev != null) {

                        // skip duplicates
                        if (tweet.Text == prev.Text)
                            continue;
                        
                        // single eol after each tweet, even if it's on a different date
                        sw.WriteLine();
                        
                        // extra eol between dates for readability
                        if (prev.Date.Month != tweet.Date.Month || prev.Date.Day != tweet.Date.Day) {
                            sw.WriteLine();
                        }
                    }
                    // The "{0:d}: {1}" layout matches what FromTextFile splits on. No line break
                    // follows the last tweet.
                    sw.Write("{0:d}: {1}", tweet.Date, tweet.Text);
                    prev = tweet;
                }
                // The flag is set once every tweet has gone through the writer. An exception from
                // the writer propagates instead of returning false.
                result = true;
            }

            return result;
        }
    }

    public class Sabr {

        /// <summary>
        /// {0} is filled with the SABR id as given.
        /// </summary>
        public const string PlayerPageUrlFormat = "http://sabr.org/bioproj/person/{0}";

        /// <summary>
        /// id assigned by sabr. it's generally similar to the id bb-ref uses 
        /// but is not identical, most notably for hispanic players born
        /// after 2000, for whom bb-ref id's end in '01'.
        /// </summary>
        public static string GetPlayerPageUrl(string id) {
            Debug.Assert(id != null);
            return string.Format(PlayerPageUrlFormat, id);
        }

    }

    [Serializable]
    public class DatedText {

        public DateTime Date { get; set; }
        public string Text { get; set; }
        public bool IsDateExact { get; set; }

        public DatedText() {
        }

        public DatedText(DateTime date, string text, bool isDateExact = true) {
            Date = date;
            Text = text;
            IsDateExact = isDateExact;
        }

        public override string ToString() {
            // A "?" is placed right after the date when the date is not exact. For example,
            // 7/4/1939 inexact prints "7/4/1939?: text".
            return string.Format("{0:d}{2}: {1}", Date, Text ?? "<null>", 
                                    IsDateExact ? string.Empty : "?");
        }

        /// <summary>
        /// Builds one table row: the day and year cell, then the text with its first letter
        /// capitalised, ordinals fixed and, when links are given, player names turned into links.
        /// </summary>
        public string ToHtml(IEnumerable<KeyValuePair<string,string>> playerLinks = null) {
            var dateHtml = GetDayOfYearHtml() + ",&nbsp;" + GetYearHtml(); 
            var text = Utils.CapitalizeFirstLetter(Utils.FixOrdinals(Text));
            if (playerLinks != null) {
                text = QuaviTor.InsertLinksForPlayerNames(text, playerLinks);
            }
            return string.Format("<tr valign=top><td align=right><b>{0}{2}:</b></td>" + 
                                    "<td align=left>{1}</td></tr>", dateHtml, text, 
                                    IsDateExact ? string.Empty : "?");
        }

        /// <summary>
        /// Years before MLB.Colt45sInauguralYear are always plain text. For later years, the day
        /// links to the first matching game page found on disk, and is plain text when none exists.
        /// </summary>
        private string GetDayOfYearHtml() {
            string html = null;
            if (Date.Year < MLB.Colt45sInauguralYear) {
                html = GetDayOfYearString();
            }
            else {
                var files = GetHistoricalGameFiles();
                if (files != null && files.Any()) {
                    html = string.Format("<a class=player href=/history/{0}/{1}>{2}</a>", 
                                         Date.Year, files.First().Name, GetDayOfYearString());
                }
                else {
                    html = GetDayOfYearString();
                }
            }
            return html;
        }

        /// <summary>
        /// Returns null when the year's directory is missing, and possibly an empty array when no
        /// page matches. For 12 April 1965 the pattern is "game19650412*.html" under history/1965.
        /// </summary>
        private FileInfo[] GetHistoricalGameFiles() {
            FileInfo[] files = null;
            string dirPath = Path.Combine(QuaviTor.LocalWriteRoot, "history", Date.Year.ToString());
            var dirInfo = new DirectoryInfo(dirPath);
            if (dirInfo.Exists) {
                string pattern = string.Format("game{0}*.html", Date.ToString("yyyyMMdd"));
                files = dirInfo.GetFiles(pattern);
            }
            return files;
        }

        private string GetDayOfYearString() {
            // "MMM" follows the current culture, giving for example "Apr&nbsp;12", so the two
            // parts stay on one line in the browser.
            return Date.ToString("MMM") + "&nbsp;" + Date.Day.ToString();
        }

        private string GetYearHtml() {
            // The year links to /history/{year} without checking that the page exists, unlike the
            // day link.
            return Date.Year < MLB.Colt45sInauguralYear ? 
                        Date.Year.ToString() : 
                        string.Format("<a class=player href=/history/{0}>{0}</a>", Date.Year);
        }
    }
}

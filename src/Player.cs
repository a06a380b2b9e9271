/*
 * Builds a Player record by scraping a Baseball-Reference player page, and saves, loads and
 * queries that record. FromBaseballReference fetches the page through a file cache, and
 * FromBaseballReferenceHtml runs one small parser per field. Each parser hunts for fixed HTML
 * markers and returns null, 0, Unknown or DateTime.MinValue when its marker is absent. The
 * per-year batting, pitching and fielding lists gathered here feed the totals, the team and year
 * queries, and the main-position calculation further down. The XML methods round-trip the whole
 * object with XmlSerializer and turn empty collections back into null after loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace MileTix
{
	/// <summary>
	/// A single Major League player
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(Person))]
	public class Player : Person
	{
		#region Public static methods

		#region Parsing

		/// <summary>
		/// Matching ignores case, so "L", "left" and "Left" all give Left, and "S" or "switch" give
		/// Both. Any other text, including an empty string, leaves the InvalidHandedness value set
		/// on the next line. The callers trim the text before passing it in.
		/// </summary>
		public static Handedness ParseHandedness(string str)
		{
			System.Diagnostics.Debug.Assert(str != null);

			Handedness hand = InvalidHandedness;

			switch (str.ToLower())
			{
			case "l":
			case "left":
				hand = Handedness.Left;
				break;
			case "r":
			case "right":
				hand = Handedness.Right;
				break;
			case "b":
			case "both":
			case "s":
			case "switch":
				hand = Handedness.Both;
				break;
			}

			System.Diagnostics.Debug.Assert(Enum.IsDefined(typeof(Handedness), hand));


			return hand;
		}

		#region Baseball-Reference parsing
		
		/// <summary>
		/// Expects the normalized common name that ParseCommonNameFromBaseballReferenceHtml
		/// produces. With a Jr suffix, "Ann Lee, Jr." splits into ["Ann", "Lee,", "Jr."], and the
		/// next-to-last word loses its comma to give "Lee". Without the suffix the last word is
		/// returned. A single word with no space gives null.
		/// </summary>
		static string ParseLastNameFromCommonName(string commonName)
		{
			System.Diagnostics.Debug.Assert(commonName != null);

			string lastName = null;
			// Collapsing every whitespace run to one space keeps Split(' ') free of empty entries,
			// so the index arithmetic below lands on real words.
			commonName = Utils.ReplaceWhitespace(commonName, ' ');
			while (commonName.Contains("  ")) commonName = commonName.Replace("  ", " ");
			// Special case for Jr suffix
			if (Utils.IgnoreCaseEndsWith(commonName, "Jr") ||
				Utils.IgnoreCaseEndsWith(commonName, "Jr."))
			{
				var parts = commonName.Split(' ');
				lastName = parts[parts.Length-2].Replace(",", string.Empty);
			}
			else
			{
				int pos = Utils.IgnoreCaseLastIndexOf(commonName, " ");
				if (pos >= 0)
				{
					lastName = commonName.Substring(pos+1);
				}
			}

			return lastName;

		}
		
		/// <summary>
		/// Returns everything before the first space, so "Ann Marie Lee" gives "Ann". A name with
		/// no space gives null. The input is not re-normalized here, so it relies on the caller
		/// passing the already collapsed common name.
		/// </summary>
		static string ParseFirstNameFromCommonName(string commonName)
		{
			System.Diagnostics.Debug.Assert(commonName != null);

			string firstName = null;
			int pos = Utils.IgnoreCaseIndexOf(commonName, " ");
			if (pos >= 0)
			{
				firstName = commonName.Substring(0, pos);
			}

			return firstName;

		}
		
		/// <summary>
		/// Returns null when the cache yields no page. The refresh flag goes both to the cache read
		/// and to the extra opponent-stats fetch made during parsing.
		/// </summary>
		public static Player FromBaseballReference(string id, bool refresh = false)
		{
			System.Diagnostics.Debug.Assert(id != null);

			string url = BaseballReference.GetPlayerPageUrl(id);
			string html = BaseballReference.FileCache.ReadFile(url, refresh);
			return (html == null) ? null : FromBaseballReferenceHtml(url, html, refresh);
		}

		/// <summary>
		/// Every field parser below is called with startPos 0 and searches the whole page on its
		/// own. The endPos each one writes is overwritten by the next call and never read, so the
		/// parser calls do not depend on one another's order. The debug asserts mark the fields
		/// expected on every player page: common and full names, handedness, height, weight and
		/// birth data.
		/// </summary>
		public static Player FromBaseballReferenceHtml(string url, string html, bool refresh = false)
		{
			System.Diagnostics.Debug.Assert(html != null);

			Player player = null;

			// Normalize
			html = Utils.NormalizeLineEndings(html);
			// Replaces this numeric character reference with a plain apostrophe before parsing, so
			// names built from the page carry the plain apostrophe.
			html = html.Replace("&#146;", "'");

			// Parse
			int endPos = 0;
			int startPos = 0;
			string baseballReferenceId = ParseBaseballReferenceIdFromBaseballReferenceUrl(url);
			System.Diagnostics.Debug.Assert(baseballReferenceId != null);

			string commonName = ParseCommonNameFromBaseballReferenceHtml(html, startPos, out endPos);
			System.Diagnostics.Debug.Assert(!string.IsNullOrEmpty(commonName));

			string fullName = ParseFullNameFromBaseballReferenceHtml(html, startPos, out endPos);
			System.Diagnostics.Debug.Assert(!string.IsNullOrEmpty(fullName));
			// The full-name line and the heading can spell the same word differently.
			// CopyDiacritics takes the heading's spelling for each word the two share.
			fullName = CopyDiacritics(fullName, commonName);
			var nicknames = ParseNicknamesFromBaseballReferenceHtml(html, startPos, out endPos);
			var twitterHandle = ParseTwitterHandleFromBaseballReferenceHtml(html, startPos, out endPos);
			System.Diagnostics.Debug.Assert(twitterHandle == null || twitterHandle.StartsWith("@"));
			var twitterUrl = ParseTwitterUrlFromBaseballReferenceHtml(html, startPos, out endPos);
			var positions = ParsePositionsFromBaseballReferenceHtml(html, startPos, out endPos);
			var bats = ParseBatsFromBaseballReferenceHtml(html, startPos, out endPos);
			System.Diagnostics.Debug.Assert(bats != InvalidHandedness);
			var throws = ParseThrowsFromBaseballReferenceHtml(html, startPos, out endPos);
			System.Diagnostics.Debug.Assert(throws != InvalidHandedness);
			var heightInInches = ParseHeightFromBaseballReferenceHtml(html, startPos, out endPos);
			System.Diagnostics.Debug.Assert(heightInInches != 0);
			var weightInPounds = ParseWeightFromBaseballReferenceHtml(html, startPos, out endPos);
			System.Diagnostics.Debug.Assert(weightInPounds != 0);
			var info = BirthInfo.FromBaseballReferenceHtml(html, startPos, out endPos);
			System.Diagnostics.Debug.Assert(info.DateOfBirth > DateTime.MinValue);
			System.Diagnostics.Debug.Assert(info.PlaceOfBirth != null);
			var highSchools = ParseHighSchoolsFromBaseballReferenceHtml(html, startPos, out endPos);
			var colleges = ParseCollegesFromBaseballReferenceHtml(html, startPos, out endPos);
			var debut = ParseDebutFromBaseballReferenceHtml(html, startPos, out endPos);
			var pronunciation = ParsePronunciationFromBaseballReferenceHtml(html, startPos, out endPos);
			int rookieYear = ParseRookieYearFromBaseballReferenceHtml(html, startPos, out endPos);
			var finalGame = ParseFinalGameFromBaseballReferenceHtml(html, startPos, out endPos);
			var hallOfFame = HallOfFame.FromBaseballReferenceHtml(html, startPos, out endPos);
			var deathInfo = DeathInfo.FromBaseballReferenceHtml(html, startPos, out endPos);
			var relatives = ParseRelativesFromBaseballReference(html, startPos, out endPos);
			var sabrBioUrl = ParseSabrBioUrlFromBaseballReferenceHtml(html, startPos, out endPos);
			var uniformNumbers = ParseUniformNumbersFromBaseballReferenceHtml(html, startPos, out endPos);
			var baseballAlmanacUrl = ParseBaseballAlmanacUrlFromBaseballReferenceHtml(html, startPos, out endPos);
			var cnnSiUrl = ParseCnnSiUrlFromBaseballReferenceHtml(html, startPos, out endPos);
			var espnUrl = ParseEspnUrlFromBaseballReferenceHtml(html, startPos, out endPos);
			var retrosheetUrl = ParseRetrosheetUrlFromBaseballReferenceHtml(html, startPos, out endPos);
			var baseballCubeUrl = ParseBaseballCubeUrlFromBaseballReferenceHtml(html, startPos, out endPos);
			var whatIfSportsUrl = ParseWhatIfSportsUrlFromBaseballReferenceHtml(html, startPos, out endPos);
			var deadballEraUrl = ParseDeadballEraUrlFromBaseballReferenceHtml(html, startPos, out endPos);
			var battingStats = YearTeamBattingStats.FromBaseballReferencePlayerPage(html);
			var pitchingStats = YearTeamPitchingStats.FromBaseballReferencePlayerPage(html);
			var fieldingStats = YearTeamFieldingStats.FromBaseballReferencePlayerPage(html);
			// Opponent batting stats are the only part fetched with the refresh flag, which
			// suggests they come from a separate page rather than from this HTML.
			var opposingBatterStats = YearTeamBattingStats.FromBaseballReferencePlayerPageForOpponentBattingStats(html, refresh);

			// Link together pitching and batting stats
			if (pitchingStats != null && opposingBatterStats != null)
			{
				// Pairs each pitching season with the opponent batting line for the same Year and
				// Team. When several entries match, FirstOrDefault takes the first. Seasons with
				// no match get null. The match is wrapped in a new BattingStats built from the
				// year-team entry.
				foreach (var pitchingStat in pitchingStats)
				{
					var batterStat = opposingBatterStats
						.FirstOrDefault(obs => obs.Year == pitchingStat.Year && obs.Team == pitchingStat.Team);
					pitchingStat.OpposingBatterStats = (batterStat == null) ?
						null : new BattingStats(batterStat);
				}
			}

			// A handle or URL found on its own is dropped, because TwitterInfo is only built when
			// both were parsed.
			var twitterInfo = (twitterHandle != null && twitterUrl != null) ? new TwitterInfo(twitterHandle, twitterUrl) : null;
			var tradesAndTransactions = ParseTradesAndTransactions(html);

			player = new Player()
			{
				BaseballReferenceId = baseballReferenceId,
				CommonName = commonName,
				FullName = fullName,
				LastName = ParseLastNameFromCommonName(commonName),
				FirstName = ParseFirstNameFromCommonName(commonName),
				Nicknames = nicknames,
				TwitterInfo = twitterInfo,
				Positions = positions,
				Bats = bats,
				Throws = throws,
				HeightInInches = heightInInches,
				WeightInPounds = weightInPounds,
				BirthInfo = info,
				HighSchools = highSchools,
				Colleges = colleges,
				Debut = debut,
				RookieYear = rookieYear,
				FinalGame = finalGame,
				DeathInfo = deathInfo,
				UniformNumbers = uniformNumbers,
				SabrBioUrl = sabrBioUrl,
				HallOfFame = hallOfFame,
				BaseballAlmanacUrl = baseballAlmanacUrl,
				BaseballCubeUrl = baseballCubeUrl,
				WhatIfSportsUrl = whatIfSportsUrl,
				CnnSiUrl = cnnSiUrl,
				EspnUrl = espnUrl,
				RetrosheetId = (retrosheetUrl == null) ? null : Retrosheet.ParsePlayerIdFromPlayerPageUrl(retrosheetUrl),
				BattingStats = battingStats,
				PitchingStats = pitchingStats,
				FieldingStats = fieldingStats,
				Relatives = relatives,
				TradesAndTransactions2 = (tradesAndTransactions == null) ? null : tradesAndTransactions.ToList(),
				Pronunciation = pronunciation,
				DeadballEraUrl = deadballEraUrl,
			};

			return player;
		}

		/// <summary>
		/// Both names are split on single spaces and compared word by word with accents removed and
		/// case ignored. Example: name "Jose Cruz Gonzalez" and example "José Cruz". The word
		/// "jose" is found at index 0 of the example, "Jose" differs from "José", so it becomes
		/// "José Cruz Gonzalez". A case-only difference such as "JOSE" against "Jose" is also
		/// replaced.
		/// </summary>
		static string CopyDiacritics(string name, string exampleName)
		{
			var nameWords = name.Split(' ').ToList();
			var nameNormalized = Utils.RemoveDiacritics(name).ToLowerInvariant();
			var normalizedWords = nameNormalized.Split(' ').ToList();
			var exNameWords = exampleName.Split(' ').ToList();
			var exNameNormalized = Utils.RemoveDiacritics(exampleName).ToLowerInvariant();
			var exNormalizedWords = exNameNormalized.Split(' ').ToList();

			bool found = false;

			// Indexes normalizedWords and nameWords with the same i, so it relies on
			// RemoveDiacritics keeping the number of space-separated words unchanged.
			for (int i = 0; i < normalizedWords.Count; i++)
			{
				var partialName = normalizedWords[i];
				var exPos = exNormalizedWords.IndexOf(partialName);
				if (exPos >= 0 && nameWords[i] != exNameWords[exPos])
				{
					nameWords[i] = exNameWords[exPos];
					found = true;
				}
			}

			// When no word changed, the untouched input is returned rather than a re-joined copy.
			return (found) ? Utils.Join(nameWords, " ")  : name;
		}

		/// <summary>
		/// Reads the transactions section: the first "&lt;/div&gt;" after the section's opening tag
		/// ends it. Each "&lt;p&gt;&lt;strong&gt;" paragraph inside becomes one DatedText, with the
		/// bold text as the date and the rest as the description. Returns null when the section is
		/// missing or yields no entries.
		/// </summary>
		static IEnumerable<DatedText> ParseTradesAndTransactions(string html)
		{
			// '<div class="section_content" id="div_transactions_other">'
			var startTag = "<div class=\"section_content\" id=\"div_transactions_other\">";
			var startPos = Utils.IgnoreCaseIndexOf(html, startTag);
			if (startPos < 0) return null;
			var endTag = "</div>";
			var endPos = Utils.IgnoreCaseIndexOf(html, endTag, startPos);
			if (endPos < 0) return null;

			var entries = new List<DatedText>();

			// Step through each <p><strong>
			var text = html.Substring(startPos, endPos - startPos).Trim();
			var p = -1;
			// The search starts at p + 1, so p = -1 starts at 0. The loop stops on a result of 0
			// or less. Because text begins with the section's div tag, a paragraph is never found
			// at index 0.
			while ((p = Utils.IgnoreCaseIndexOf(text, "<p><strong>", p + 1)) > 0)
			{
				// <p><strong>
				endPos = Utils.IgnoreCaseIndexOf(text, "</p>", p);
				// The paragraph runs from "<p><strong>" to its "</p>". The code assumes every such
				// paragraph is closed.
				var subText = text.Substring(p, endPos - p);
				// <strong>..</strong>
				var tagStart = "<strong>";
				var pos = Utils.IgnoreCaseIndexOf(subText, tagStart);
				if (pos < 0)
				{
					tagStart = "<b>";
					pos = Utils.IgnoreCaseIndexOf(subText, tagStart);
				}
				// A paragraph without a bold date, in either <strong> or <b> form, ends the whole
				// scan rather than being skipped.
				if (pos < 0) break;
				pos += tagStart.Length;
				var tagEnd = "</strong>";
				var boldEnd = Utils.IgnoreCaseIndexOf(subText, tagEnd, pos);
				if (boldEnd < 0)
				{
					tagEnd = "</b>";
					boldEnd = Utils.IgnoreCaseIndexOf(subText, tagEnd, pos);
				}
				if (boldEnd < 0) break;
				var dateText = subText.Substring(pos, boldEnd - pos);
				// Bold dates often end in a colon, as in "June 5, 1990:", which is stripped to
				// "June 5, 1990" before parsing.
				if (dateText.EndsWith(":"))
				{
					dateText = dateText.Substring(0, dateText.Length - 1);
				}
				DateTime date;
				var completeDate = true;
				// "Before 1990" keeps only the four year digits and becomes 1 January 1990,
				// flagged as an incomplete date. Any other text goes to DateTime.Parse, which uses
				// the current culture.
				if (dateText.StartsWith("Before "))
				{
					// Assume just a year
					var yearText = dateText.Substring("Before ".Length, 4);
					System.Diagnostics.Debug.Assert(yearText.IsValidIntString());
					date = new DateTime(int.Parse(yearText), 1, 1);
					completeDate = false;
				}
				else
				{
					System.Diagnostics.Debug.Assert(dateText.IsValidDateString());
					date = DateTime.Parse(dateText);
				}
				// Skips the closing bold tag plus one more character, normally the space after it,
				// before reading the description. HTML tags are then stripped and double spaces
				// reduced.
				var textPos = boldEnd + tagEnd.Length + 1;
				var resultText = subText.Substring(textPos)
					.Trim();
				entries.Add(new DatedText(date, Utils.StripHtmlTags(resultText).Trim().Replace("  ", " "), completeDate));
			}

			return entries.Any() ? entries : null;
		}
		
		
		/// <summary>
		/// Takes the URL's file name without its extension, so ".../players/x/xyz01.shtml" gives
		/// "xyz01". A null URL gives null.
		/// </summary>
		static string ParseBaseballReferenceIdFromBaseballReferenceUrl(string url)
		{
			string baseballReferenceId = null;

			if (url != null)
			{
				baseballReferenceId = System.IO.Path.GetFileNameWithoutExtension(url);
			}

			return baseballReferenceId;

		}
		
		/// <summary>
		/// Locates the " Player Page" list item, then the nearest "/players/" link found by the
		/// backward search from there, and reads the id up to ".shtml". Every failed search returns
		/// null, with endPos left at the caller's start.
		/// </summary>
		static string ParseBaseballReferenceIdFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			endPos = startPos;
			string str = " Player Page</a></li>";

			startPos = Utils.IgnoreCaseIndexOf(html, str, startPos);
			if (startPos < 0)
			{
				return null;
			}

			str = "<a href=\"/players/";
			startPos = Utils.IgnoreCaseLastIndexOf(html, str, startPos);
			if (startPos < 0)
			{
				return null;
			}

			// The extra 2 skips the one-letter folder and its slash. For "/players/x/xyz01.shtml"
			// the read starts at "xyz01".
			startPos += str.Length + 2;
			endPos = Utils.IgnoreCaseIndexOf(html, ".shtml\"", startPos);
			if (endPos < 0)
			{
				return null;
			}

			return html.Substring(startPos, endPos - startPos);

		}

		/// <summary>
		/// Starting at the uniform holder div, each "numbers.cgi?number=" link gives a number, and
		/// the data-tip that follows gives "years team". Example: data-tip "2001-2004 ABC" gives
		/// first year 2001, last year 2004 and team ABC. The scan continues for as long as another
		/// such link is found further on, and returns null when the holder div is absent.
		/// </summary>
		static List<UniformNumber> ParseUniformNumbersFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			List<UniformNumber> uniformNumbers = null;
			endPos = startPos;

			//<div class="uni_holder br">
			string startingString = "<div class=\"uni_holder br\">";
			startPos = Utils.IgnoreCaseIndexOf(html, startingString, startPos);
			if (startPos < 0)
			{
				// Didn't have it
				return null;
			}

			// Parse out uni texts
			string prefix = "<a href=\"/friv/numbers.cgi?number=";
			string uniText = null;
			while ((uniText = Utils.GetTextBetween(html, startPos, prefix, "\"", out endPos)) != null)
			{
				var number = Utils.Convert(uniText, 0);

				var str = Utils.GetTextBetween(html, endPos, " data-tip=\"", "\"", out endPos);
				// The first space separates the tenure years from the team code, so a data-tip
				// without a space would not split here.
				var spacePos = Utils.IgnoreCaseIndexOf(str, ' ');
				var tenuresText = str.Substring(0, spacePos).Trim();
				var teamCode = str.Substring(spacePos + 1).Trim();

				var parts = tenuresText.Split('-');
				var firstYearText = parts[0];
				// A single season has no dash; it starts and ends in the same year.
				var lastYearText = parts.Length > 1 ? parts[1] : parts[0];
				var firstYear = Utils.Convert(firstYearText, 0);
				var lastYear = Utils.Convert(lastYearText, 0);
				// A team code such as "ABC/DEF" keeps only the part before the slash.
				if (teamCode.Contains("/"))
				{
					teamCode = teamCode.Substring(0, teamCode.IndexOf("/"));
				}


				// The first year is passed along with the code, so the same code can resolve to
				// different teams in different seasons.
				var team = MLB.FromBaseballReferenceTeamCode(teamCode, firstYear);


				// The list is created lazily, so a holder div with no number links still returns
				// null.
				if (uniformNumbers == null) uniformNumbers = new List<UniformNumber>();
				uniformNumbers.Add(new UniformNumber(team, Utils.Convert(uniText, 0), firstYear, lastYear));

				startPos = endPos;

			}
			return uniformNumbers;

		}

		/// <summary>
		/// Parses one uniform-number snippet: the years come before the first space, joined by a
		/// dash. When the snippet links to a team's uniform-numbers page, the team code and the
		/// number come from that link. Otherwise the team code runs from the first space to the
		/// next quote and the number is the next element's text. The asserts expect exactly two
		/// years and a number from 0 to 99.
		/// </summary>
		static UniformNumber ParseUniformNumberFromBaseballReferenceHtml(string uniText)
		{
			System.Diagnostics.Debug.Assert(uniText != null);
			int pos = 0;

			// Years
			int pos2 = Utils.IgnoreCaseIndexOf(uniText, " ", pos);
			var yearsText = uniText.Substring(pos, pos2 - pos);
			var parts = yearsText.Split('-');
			int[] years = parts.Select(y => y.Convert(0)).ToArray();

			bool isHighLow = Utils.IgnoreCaseIndexOf(uniText, "/uniform-numbers.shtml#num_") >= 0;

			// team
			MLB.Team team = MLB.InvalidTeam;
			int addedNumber = 0;
			if (isHighLow)
			{
				var prefix = "color:inherit;\" href=\"/teams/";
				var marker = "/uniform-numbers.shtml#num_";
				var teamCode = Utils.GetTextBetween(uniText, pos, prefix, marker, out pos2);
				team = MLB.FromBaseballReferenceTeamCode(teamCode, years[0]);

				addedNumber = Utils.Convert(Utils.GetTextBetween(uniText, pos, marker, "\"", out pos2), 0);
			}
			else
			{
				pos = 1 + Utils.IgnoreCaseIndexOf(uniText, " ", pos);
				pos2 = Utils.IgnoreCaseIndexOf(uniText, "\"", pos);
				var teamCode = uniText.Substring(pos, pos2 - pos);
				team = MLB.GetTeamCode(teamCode, years[0]);

				pos = 1 + Utils.IgnoreCaseIndexOf(uniText, ">", pos2);
				pos2 = Utils.IgnoreCaseIndexOf(uniText, "<", pos);
				var numberText = uniText.Substring(pos, pos2 - pos);
				addedNumber = Utils.Convert(numberText, 0);
			}

			System.Diagnostics.Debug.Assert(years.Length == 2);
			System.Diagnostics.Debug.Assert(years.All(y => y != 0));
			System.Diagnostics.Debug.Assert(team != MLB.InvalidTeam);
			System.Diagnostics.Debug.Assert(addedNumber >= 0 && addedNumber < 100);
			return new UniformNumber(team, addedNumber, years[0], years[1]);
		}

		/// <summary>
		/// Returns the trimmed text between the "Full Name:" label and the paragraph end, or null
		/// when the label is absent.
		/// </summary>
		static string ParseFullNameFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

//			<p><strong>Full Name:</strong> Jose de Jesus Cruz Gonzalez
			var marker = "<strong>Full Name:</strong>";
			var text = Utils.GetTextBetween(html, startPos, marker, "</p>", out endPos);
			return (text == null) ? null : text.Trim();


		}
			
		/// <summary>
		/// Reads the h1 heading, removes its span tags and collapses whitespace. A trailing Jr,
		/// with or without a dot or a comma before it, is rewritten to the single form "Ann Lee,
		/// Jr.", which is the form ParseLastNameFromCommonName expects. Example: "Ann Lee Jr"
		/// splits into ["Ann", "Lee", "Jr"], the last word is dropped, and ", Jr." is appended.
		/// </summary>
		static string ParseCommonNameFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			var text = Utils.GetTextBetween(html, startPos, "<h1 itemprop=\"Name\">", "</h1>", out endPos);

			// <h1 itemprop="Name"><span>Derek</span> Jeter</h1>
			text = text.Replace("<span>", string.Empty).Replace("</span>", string.Empty);

			text = Utils.ReplaceWhitespace(text, ' ');
			while (text.Contains("  ")) text = text.Replace("  ", " ");

			// Special case for Jr suffix:
			if (Utils.IgnoreCaseEndsWith(text, "Jr.") ||
				Utils.IgnoreCaseEndsWith(text, "Jr"))
			{
				var parts = text.Split(' ');
				// A comma already present before the suffix is removed first, so a name that has
				// one does not end up with a second.
				if (parts[parts.Length-2].EndsWith(","))
				{
					parts[parts.Length-2] = parts[parts.Length-2].Substring(0, parts[parts.Length-2].Length-1);
				}
				text = Utils.Join(parts.Take(parts.Length-1), " ") + ", Jr.";
			}


			return text;
		}
		
		/// <summary>
		/// Reads from the "Throws:" label to the end of the paragraph. When the label is absent the
		/// result is Unknown rather than InvalidHandedness.
		/// </summary>
		static Handedness ParseThrowsFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);
			
			var handed = Handedness.Unknown;

			var text = Utils.GetTextBetween(html, startPos, "<strong>Throws: </strong>", "</p>", out endPos);
			if (text != null)
			{
				handed = ParseHandedness(text.Trim());
			}

			return handed;

		}
		
		static Handedness ParseBatsFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			var handed = Handedness.Unknown;
			
			// Unlike Throws, the value here stops at the first '&'. This cuts it off before the
			// HTML entity that separates Bats from Throws on the same line.
			var text = Utils.GetTextBetween(html, startPos, "<strong>Bats: </strong>", "&", out endPos);
			if (text != null)
			{
				handed = ParseHandedness(text.Trim());
			}

			return handed;

		}
		
		/// <summary>
		/// The text of the weight span goes to BaseballReference.ParseWeight. A missing span gives
		/// 0, which the caller's assert treats as a page error.
		/// </summary>
		static int ParseWeightFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			var weightInPounds = 0;
			var weightText = Utils.GetTextBetween(html, startPos, "<span itemprop=\"weight\">", "</span>", out endPos);
			if (weightText != null)
			{
				weightInPounds = BaseballReference.ParseWeight(weightText);
			}
			return weightInPounds;

		}
		
		static int ParseHeightFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			var heightInInches = 0;
			var heightText = Utils.GetTextBetween(html, startPos, "<span itemprop=\"height\">", "</span>", out endPos);
			if (heightText != null)
			{
				// Commas are removed before the height text is handed to
				// BaseballReference.ParseHeight. A missing span gives 0.
				heightInInches = BaseballReference.ParseHeight(heightText.Replace(",", string.Empty));
			}
			return heightInInches;

		}
		
		/// <summary>
		/// Tries the singular label first and only falls back to "Positions:" when it is missing.
		/// "Pitcher and First Baseman" turns into "Pitcher,First Baseman" and is split into two
		/// positions. A missing label gives null.
		/// </summary>
		static List<Baseball.Position> ParsePositionsFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			List<Baseball.Position> positions = null;
			var text = Utils.GetTextBetween(html, startPos, "<strong>Position:</strong>", "</p>", out endPos)
				?? Utils.GetTextBetween(html, startPos, "<strong>Positions:</strong>", "</p>", out endPos);
			if (text != null)
			{
				text = text.Trim().Replace(" and ", ", ")
					.Replace(", ", ",");
				var texts = text.Split(',');
				positions = texts.Select(w => Baseball.ParsePosition(w.Trim())).ToList();
			}

			return positions;
		}
		
		/// <summary>
		/// The block runs from the High School label to the next "&lt;p&gt;&lt;strong&gt;" or to
		/// the end of the page. The text of each "&lt;a title=" link inside it becomes one school.
		/// The result is null when the label is absent or when the block has no links.
		/// </summary>
		static List<string> ParseHighSchoolsFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			List<string> highSchools = null;
			endPos = startPos;

			//High School: <a title="HS Bio" href="/schools/college.cgi?id=2248">Walnut Hills
			var pos = 0;
			pos = Utils.IgnoreCaseIndexOf(html, "<p><strong>High School:</strong>", startPos);
			if (pos < 0)
			{
				// maybe it's Schools
				pos = Utils.IgnoreCaseIndexOf(html, "<p><strong>High Schools:</strong>", startPos);
			}
			if (pos < 0)
			{
				return null;
			}

			startPos = pos;
			// Searching from startPos + 1 skips the label's own "<p><strong>", so the block ends
			// at the next labelled paragraph.
			endPos = Utils.IgnoreCaseIndexOf(html, "<p><strong>", startPos + 1);
			if (endPos < 0) endPos = html.Length;
			var block = html.Substring(startPos, endPos - startPos);
			pos = 0;
			// Each link's text is read from the first '>' after "<a title=" up to "</a>", and the
			// scan resumes at that "</a>".
			while ((pos = Utils.IgnoreCaseIndexOf(block, "<a title=\"", pos)) >= 0)
			{
				var start = 1 + Utils.IgnoreCaseIndexOf(block, ">", pos);
				var end = Utils.IgnoreCaseIndexOf(block, "</a>", start);
				if (highSchools == null)
				{
					highSchools = new List<string>();
				}

				var text = block.Substring(start, end - start);
				highSchools.Add(text);
				pos = end;
			}

			return highSchools;
		}
		
		/// <summary>
		/// Works like the high-school parser, keyed on "School:" or "Schools:". The "High School"
		/// label does not match, because "High " sits between "&lt;strong&gt;" and "School:".
		/// </summary>
		static List<string> ParseCollegesFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			List<string> colleges = null;
			endPos = startPos;

			var pos = 0;
			pos = Utils.IgnoreCaseIndexOf(html, "<p><strong>School:</strong>", startPos);
			if (pos < 0)
			{
				// maybe it's Schools
				pos = Utils.IgnoreCaseIndexOf(html, "<p><strong>Schools:</strong>", startPos);
			}
			if (pos < 0)
			{
				return null;
			}

			startPos = pos;
			endPos = Utils.IgnoreCaseIndexOf(html, "<p><strong>", startPos + 1);
			if (endPos < 0) endPos = html.Length;
			var block = html.Substring(startPos, endPos - startPos);
			pos = 0;
			while ((pos = Utils.IgnoreCaseIndexOf(block, "<a title=\"", pos)) >= 0)
			{
				var start = 1 + Utils.IgnoreCaseIndexOf(block, ">", pos);
				var end = Utils.IgnoreCaseIndexOf(block, "</a>", start);
				if (colleges == null)
				{
					colleges = new List<string>();
				}

				var text = block.Substring(start, end - start);
				colleges.Add(text);
				pos = end;
			}


			return colleges;
		}
		
		static string ParsePronunciationFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			endPos = startPos;
			string pronunciation = null;

			//Pronunciation: <a href="/bullpen/Cecil_Fielder_(pronounced)">
			startPos = Utils.IgnoreCaseIndexOf(html, "<p><strong>Pronunciation</strong>:", startPos);
			if (startPos < 0)
			{
				return null;
			}
			startPos += "<p><strong>Pronunciation</strong>:".Length;
			// The pronunciation is the text of the first link after the label, read from the next
			// '>' to "</a>". The result is null when the label is absent.
			pronunciation = Utils.GetTextBetween(html, startPos, ">", "</a>", out endPos);

			return pronunciation;

		}
		
		/// <summary>
		/// Two stages: first the text between the Debut label and "(Age ", then the link text
		/// inside it, which is the date.
		/// </summary>
		static DateTime ParseDebutFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			string debut = null;
			endPos = startPos;

			var marker1 = "Debut:</a></strong>";
			var marker2 = "(Age ";
			var text = Utils.GetTextBetween(html, startPos, marker1, marker2, out endPos);
			if (text != null)
			{
				marker1 = "\">";
				marker2 = "</a>";
				int pos;
				debut = Utils.GetTextBetween(text, 0, marker1, marker2, out pos);
			}

			// When the label or the link is missing, debut is still null here, and
			// DateTime.MinValue is given as the conversion fallback.
			return Utils.Convert(debut, DateTime.MinValue);

		}
		
		/// <summary>
		/// "Exceeded rookie limits during 1998 season" gives 1998. The result is 0 when the
		/// sentence or a numeric year is missing.
		/// </summary>
		static int ParseRookieYearFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			string nthTerm = null;
			endPos = startPos;

			//<p><em>Exceeded rookie limits during 1998 season.</em></p>
			var marker1 = "Exceeded rookie limits during ";
			startPos = Utils.IgnoreCaseIndexOf(html, marker1, startPos);
			if (startPos >= 0)
			{
				var marker2 = " season";
				nthTerm = Utils.GetTextBetween(html, startPos, marker1, marker2, out endPos);
			}

			return (nthTerm == null) ? 0 : Utils.Convert(nthTerm, 0);

		}
		
		static DateTime ParseFinalGameFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			DateTime final = DateTime.MinValue;
			endPos = startPos;

			var marker1 = "<a href=\"/play-index/route.cgi?dest=finalGame&amp;id=";
			startPos = Utils.IgnoreCaseIndexOf(html, marker1, startPos);
			if (startPos >= 0)
			{
				var marker2 = ">";
				// The date is the final-game link's own text, read from the first '>' after the
				// link's start up to "</a>", with DateTime.MinValue as the fallback.
				final = Utils.Convert(Utils.GetTextBetween(html, startPos, marker2, "</a>", out endPos), DateTime.MinValue);
			}

			return final;


		}
		
		/// <summary>
		/// The handle is read only after the "&gt;twitter:&lt;/a&gt;" label. It is the text of the
		/// first twitter.com link after that label, which the caller's assert expects to start with
		/// "@".
		/// </summary>
		static string ParseTwitterHandleFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			string twitter = null;
			endPos = startPos;

			if ((startPos = Utils.IgnoreCaseIndexOf(html, ">twitter:</a>", startPos)) < 0)
			{
				return null;
			}

			if ((startPos = Utils.IgnoreCaseIndexOf(html, "https://twitter.com/", startPos)) >= 0)
			{
				twitter = Utils.GetTextBetween(html, startPos, ">", "</a>", out endPos);
			}

			return twitter;

		}
		
		/// <summary>
		/// Unlike the handle, the URL needs no label: the first twitter.com link anywhere in the
		/// page is taken, up to the closing quote of its attribute.
		/// </summary>
		static string ParseTwitterUrlFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			string url = null;
			endPos = startPos;

			if ((startPos = Utils.IgnoreCaseIndexOf(html, "https://twitter.com/", startPos)) >= 0)
			{
				if ( (endPos = Utils.IgnoreCaseIndexOf(html, "\"", startPos + 1)) > startPos)
				{
					url = html.Substring(startPos, endPos - startPos);
				}
			}

			return url;

		}
		
		/// <summary>
		/// The link text "&amp;quot;A&amp;quot; or &amp;quot;B&amp;quot;" becomes two entries. Each
		/// entry still carries its &amp;quot; entities, because only " or " and ", " are treated as
		/// separators.
		/// </summary>
		static List<string> ParseNicknamesFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			List<string> nicknames = null;
			endPos = startPos;

			// href="/friv/baseball-player-nicknames.shtml">&quot;The Rocket&quot; or &quot;Rocket Man&quot;</a>
			if ((startPos = Utils.IgnoreCaseIndexOf(html, "href=\"/friv/baseball-player-nicknames.shtml\">", startPos)) >= 0)
			{
				var nicknamesText = Utils.GetTextBetween(html, startPos, "href=\"/friv/baseball-player-nicknames.shtml\">", "</a>", out endPos);
				nicknamesText = nicknamesText.Trim()
					.Replace("  ", " ")
					.Replace(" or ", ",")
					.Replace(", ", ",");
				var parts = nicknamesText.Split(',');
				nicknames = parts.Select(s => s.Trim()).ToList();
			}

			return nicknames;
		}

		/// <summary>
		/// The text after the Relatives label is split on ';'. In each segment, the words before
		/// the first tag give the relationship, and each comma-separated link after them gives one
		/// relative with a name and an absolute URL.
		/// </summary>
		static List<Relative> ParseRelativesFromBaseballReference(string html, int pos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(pos < html.Length);

			List<Relative> relatives = null;
			endPos = pos;

			var text = Utils.GetTextBetween(html, pos, "<p><strong>Relatives</strong>:", "</p>", out endPos);

			if (text != null)
			{
				text = text.Replace("&nbsp;", " ");
				var blocks = text.Split(';');
				foreach (var block in blocks)
				{
					// The list is created before the link check, so a Relatives paragraph that
					// contains no links yields an empty list rather than null.
					if (relatives == null) relatives = new List<Relative>();
					int linkPos = Utils.IgnoreCaseIndexOf(block, "<");
					// A segment with no link, such as an empty one after a trailing ';', names no one.
					if (linkPos < 0) continue;
					var relationshipText = block.Substring(0, linkPos).Trim();
					// "Son of" is cut to "Son" before it goes to Relative.ParseRelationship. The
					// check ignores case.
					if (relationshipText.ToLowerInvariant().EndsWith(" of"))
					{
						relationshipText = relationshipText.Substring(0, relationshipText.Length - " of".Length);
					}
					var relationship = Relative.ParseRelationship(relationshipText);
					var linksText = block.Substring(linkPos).Trim();
					var links = linksText.Split(',').Select(p => p.Trim()).ToList();
					foreach (var link in links)
					{
						// The name is the text between the first '>' and the next '<' in the link,
						// and the URL is the relatedTo href. The site root is prefixed because the
						// href is relative.
						string name = Utils.GetTextBetween(link, ">", "<");
						string url = Utils.GetTextBetween(link, "<a itemprop=\"relatedTo\" href=\"", "\"");
						if (url != null) url = "http://www.baseball-reference.com" + url;
						relatives.Add(new Relative
						              {
							              Name = name.Trim(),
							              Relationship = relationship,
							              Url = url,
						              });
					}

				}
			}

			return relatives;

		}

		static string ParseSabrBioUrlFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			return ParseUrl(html, "http://sabr.org/bioproj/person/", startPos, out endPos);

		}

		/// <summary>
		/// Shared by the external-link parsers. It finds the marker, which is the start of the URL
		/// itself, and reads up to the next quote, meaning the end of the href value. The result is
		/// null when the marker is absent. The marker strings contain no quote, so the quote search
		/// cannot stop inside the marker.
		/// </summary>
		static string ParseUrl(string html, string marker, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(marker != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			string url = null;
			endPos = startPos;

			if ((startPos = Utils.IgnoreCaseIndexOf(html, marker, startPos)) >= 0)
			{
				if ( (endPos = Utils.IgnoreCaseIndexOf(html, "\"", startPos)) >= 0)
				{
					url = html.Substring(startPos, endPos - startPos);
				}
			}

			return url;

		}

		static string ParseBaseballAlmanacUrlFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			//http://www.baseball-almanac.com/players/player.php?p=aramipa01

			return ParseUrl(html, "http://www.baseball-almanac.com/players/player.php?p=", startPos, out endPos);
		}
		
		static string ParseCnnSiUrlFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			//http://sportsillustrated.cnn.com/baseball/mlb/players/10956/
			return ParseUrl(html, "http://sportsillustrated.cnn.com/baseball/mlb/players/", startPos, out endPos);
		}
		
		static string ParseEspnUrlFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			return ParseUrl(html, "http://baseball.espn.go.com/mlb/players/profile?statsId=", startPos, out endPos);
		}
		
		static string ParseRetrosheetUrlFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			//http://www.retrosheet.org/boxesetc/A/Pappafr001.htm

			return ParseUrl(html, "http://www.retrosheet.org/boxesetc/", startPos, out endPos);

		}
		
		static string ParseBaseballCubeUrlFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			//http://www.thebaseballcube.com/players/A7PV0.shtml
			return ParseUrl(html, "http://www.thebaseballcube.com/players/", startPos, out endPos);
		}
		
		static string ParseWhatIfSportsUrlFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			//http://www.whatifsports.com/mlb-l/profile_player.asp?pid=127688
			return ParseUrl(html, "http://www.whatifsports.com/mlb-l/profile_player.asp?", startPos, out endPos);
		}

		static string ParseDeadballEraUrlFromBaseballReferenceHtml(string html, int startPos, out int endPos)
		{
			System.Diagnostics.Debug.Assert(html != null);
			System.Diagnostics.Debug.Assert(startPos < html.Length);

			//http://thedeadballera.com/Obits/Mathe.Leland.html
			endPos = startPos;
			string result = null;
			var ns = Utils.IgnoreCaseIndexOf(html, "href=\"http://thedeadballera.com/Obits/", startPos);
			if (ns>= 0)
			{
				// The href attribute is searched for here rather than the bare URL. GetTextBetween
				// then returns the URL without the attribute name or quotes.
				result = Utils.GetTextBetween(html, ns, "href=\"", "\"", out endPos);
			}
			return result;
		}
		#endregion Baseball-Reference parsing

		#endregion Parsing

		#endregion public static methods

		#region Instance Properties

		public List<Baseball.Position> Positions { get; set; }
		public Handedness Bats { get; set; }
		public Handedness Throws { get; set; }
		public DateTime Debut { get; set; }
		public int RookieYear { get; set; }
		public DateTime FinalGame { get; set; }
		public List<UniformNumber> UniformNumbers { get; set; }
		/// <summary>
		/// The string TradesAndTransactions and ThisDateInAstrosHistory are not filled by
		/// FromBaseballReferenceHtml. Parsed transactions go into TradesAndTransactions2.
		/// </summary>
		public string TradesAndTransactions { get; set; }
		public List<DatedText> ThisDateInAstrosHistory { get; set; }
		public List<DatedText> TradesAndTransactions2 { get; set; }
		public List<YearTeamBattingStats> BattingStats { get; set; }
		public List<YearTeamPitchingStats> PitchingStats { get; set; }
		public List<YearTeamFieldingStats> FieldingStats { get; set; }

		/// <summary>
		/// The totals are recomputed through Utils.Sum on every read, and are null when the
		/// per-season list is null.
		/// </summary>
		public BattingStats TotalBattingStats
		{
			get { return (BattingStats == null) ? null : Utils.Sum(BattingStats); }
		}

		public PitchingStats TotalPitchingStats
		{
			get { return (PitchingStats == null) ? null : Utils.Sum(PitchingStats); }
		}

		public FieldingStats TotalFieldingStats
		{
			get { return (FieldingStats == null) ? null : Utils.Sum(FieldingStats); }
		}

		#endregion Instance Properties

		#region Instance Methods

		/// <summary>
		/// "&lt;null&gt;" is shown when no common name was set.
		/// </summary>
		public override string ToString()
		{
			return CommonName ?? "<null>";
		}

		#region Xml

		/// <summary>
		/// Serializes into memory, rewinds the stream so that reading starts at the beginning, then
		/// reads the XML back as a string. A new XmlSerializer is built on every call.
		/// </summary>
		public string ToXml()
		{
			string xml = null;

			using (Stream s = new MemoryStream())
			{
				XmlSerializer serializer = new XmlSerializer(typeof(Player));
				serializer.Serialize(s, this);
				s.Seek(0, SeekOrigin.Begin);
				xml = new StreamReader(s).ReadToEnd();
			}

			return xml;

		}
		
		/// <summary>
		/// The file is named after QuaviTorId with an .xml extension, under
		/// QuaviTor.PlayerDatabaseRoot.
		/// </summary>
		public bool SaveToXmlFile()
		{
			string fileName = string.Format("{0}.xml", this.QuaviTorId);
			string filePath = Path.Combine(QuaviTor.PlayerDatabaseRoot, fileName);
			return SaveToXmlFile(filePath);
		}
		
		public bool SaveToXmlFile(string filePath)
		{
			System.Diagnostics.Debug.Assert(filePath != null);
			System.Diagnostics.Trace.WriteLine(string.Format("Writing {0}", filePath));

			string xml = ToXml();
			Utils.WriteFile(filePath, xml);

			// The result reports only whether serialization produced text. It carries no result
			// from the file write.
			return xml != null;

		}

		/// <summary>
		/// The string is encoded as UTF-8 for the stream. After deserializing, empty collections
		/// are set back to null, so a loaded player follows the same null-for-none convention the
		/// parsers use.
		/// </summary>
		public static Player FromXml(string xml)
		{
			System.Diagnostics.Debug.Assert(xml != null);

			Player player = null;

			using (Stream s = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
			{
				using (StreamReader reader = new StreamReader(s))
				{
					XmlSerializer serializer = new XmlSerializer(typeof(Player));
					player = (Player) serializer.Deserialize(reader);
					player.SetEmptyCollectionsToNull();
				}
			}

			return player;
		}

		/// <summary>
		/// Runs after each XML load. A consumer that tests for null instead of emptiness then sees
		/// the same thing for a loaded player as for a freshly parsed one.
		/// </summary>
		void SetEmptyCollectionsToNull()
		{
			Nicknames = Nicknames.NullIfEmpty();
			HighSchools = HighSchools.NullIfEmpty();
			Colleges = Colleges.NullIfEmpty();
			Relatives = Relatives.NullIfEmpty();
			AlternateNames = AlternateNames.NullIfEmpty();
			Photos = Photos.NullIfEmpty();
			TradingCards = TradingCards.NullIfEmpty();
			Positions = Positions.NullIfEmpty();
			BattingStats = BattingStats.NullIfEmpty();
			PitchingStats = PitchingStats.NullIfEmpty();
			FieldingStats = FieldingStats.NullIfEmpty();
			UniformNumbers = UniformNumbers.NullIfEmpty();
			TradesAndTransactions2 = TradesAndTransactions2.NullIfEmpty();
			ThisDateInAstrosHistory = ThisDateInAstrosHistory.NullIfEmpty();
		}

		public static Player FromXmlFile(string fileName)
		{
			System.Diagnostics.Debug.Assert(fileName != null);

			Player player = null;

			using (StreamReader reader = new StreamReader(fileName))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(Player));
				player = (Player) serializer.Deserialize(reader);
				player.SetEmptyCollectionsToNull();
			}

			return player;
		}
		
		#endregion Xml

		/// <summary>
		/// Gathers the seasons from all three stat lists for this team, then de-duplicates and
		/// sorts them. Example: batting 2001 and 2002 plus fielding 2002 gives 2001, 2002.
		/// </summary>
		public IEnumerable<int> GetYearsPlayedForTeam(MLB.Team team)
		{
			var playedYears = new List<int>();

			if (this.BattingStats != null)
			{
				playedYears.AddRange(BattingStats.Where(stat => stat.Team == team)
					.Select(stat => stat.Year));
			}

			if (this.PitchingStats != null)
			{
				playedYears.AddRange(PitchingStats.Where(stat => stat.Team == team)
					.Select(stat => stat.Year));
			}

			if (this.FieldingStats != null)
			{
				playedYears.AddRange(FieldingStats.Where(stat => stat.Team == team)
					.Select(stat => stat.Year));
			}

			return playedYears.Distinct().OrderBy(year => year);

		}
		
		/// <summary>
		/// True when any of the pitching, fielding or batting lists has an entry for this team and
		/// year. A null list counts as no entry.
		/// </summary>
		public bool PlayedForTeamInYear(MLB.Team team, int year)
		{
			bool found = this.PitchedForTeamInYear(team, year) ||
				this.FieldedForTeamInYear(team, year) ||
				this.BattedForTeamInYear(team, year);
			return found;
		}
		
		bool PitchedForTeamInYear(MLB.Team team, int year)
		{
			var stats = (this.PitchingStats == null) ? null :
				this.PitchingStats.FirstOrDefault(stat => stat.Team == team && stat.Year == year);
			return stats != null;
		}
		
		bool FieldedForTeamInYear(MLB.Team team, int year)
		{
			var stats = (this.FieldingStats == null) ? null :
				this.FieldingStats.FirstOrDefault(stat => stat.Team == team && stat.Year == year);
			return stats != null;
		}

		bool BattedForTeamInYear(MLB.Team team, int year)
		{
			var stats = (this.BattingStats == null) ? null :
				this.BattingStats.FirstOrDefault(stat => stat.Team == team && stat.Year == year);
			return stats != null;
		}

		/// <summary>
		/// Same test as PlayedForTeamInYear, but for the team in any year.
		/// </summary>
		public bool PlayedForTeam(MLB.Team team)
		{
			return ((this.FieldingStats != null && this.FieldingStats.FirstOrDefault(s => s.Team == team) != null) ||
				(this.BattingStats != null && this.BattingStats.FirstOrDefault(s => s.Team == team) != null)) ||
				(this.PitchingStats != null && this.PitchingStats.FirstOrDefault(s => s.Team == team) != null);
		}
		
		public bool PlayedInYear(int year)
		{
			return ((this.FieldingStats != null && this.FieldingStats.FirstOrDefault(s => s.Year == year) != null) ||
			        (this.BattingStats != null && this.BattingStats.FirstOrDefault(s => s.Year == year) != null)) ||
				(this.PitchingStats != null && this.PitchingStats.FirstOrDefault(s => s.Year == year) != null);
		}


		/// <summary>
		/// Sums the fielding outs per position for one team. With no fielding stats at all, the
		/// result is a single PinchHitter entry worth 0. With fielding stats but none for this
		/// team, the result is an empty dictionary.
		/// </summary>
		public Dictionary<Baseball.Position, int> GetOutsPlayedByPosition(MLB.Team team)
		{
			if ((this.FieldingStats == null) || !this.FieldingStats.Any())
			{
				return new Dictionary<Baseball.Position, int> {{Baseball.Position.PinchHitter, 0}};
			}

			// stats is a deferred query, so it is re-filtered for each position in the loop below.
			var stats = this.FieldingStats.Where(stat => stat.Team == team);
			var positions = stats.Select(stat => stat.Position).Distinct();
			var outsPlayedByPosition = new Dictionary<Baseball.Position,int>();
			foreach (var position in positions)
			{
				var statsAtPosition = stats.Where(stat => stat.Position == position);
				var gameStatsForPosition = Utils.Sum(statsAtPosition);
				// Designated-hitter entries are counted as 27 outs per game played, so 10 games
				// give 270. Every other position uses its recorded OutsPlayed.
				var inningsPlayed = (position == Baseball.Position.DesignatedHitter) ?
					(27 * gameStatsForPosition.GamesPlayed) : gameStatsForPosition.OutsPlayed;
				if (outsPlayedByPosition.ContainsKey(position))
				{
					outsPlayedByPosition[position] += inningsPlayed;
				}
				else
				{
					outsPlayedByPosition[position] = inningsPlayed;
				}
			}

			return outsPlayedByPosition;

		}
		
		/// <summary>
		/// The position with the most outs wins. Ties go to whichever tied entry the dictionary
		/// enumerates first, because OrderByDescending is stable. An empty dictionary gives
		/// InvalidPosition, and a player with no fielding stats gets PinchHitter.
		/// </summary>
		public Baseball.Position GetMainPosition(MLB.Team team)
		{
			var stats = this.GetOutsPlayedByPosition(team);
			return (stats.Count > 0) ?
				stats.OrderByDescending(kvp => kvp.Value).First()
					.Key :
				Baseball.InvalidPosition;
		}

		public object Clone()
		{
			// MemberwiseClone copies every field shallowly. The lines below replace the listed
			// collections and child objects with fresh copies. Members not replaced here, such as
			// TwitterInfo, TradesAndTransactions2 and ThisDateInAstrosHistory, stay shared with
			// the original.
			var copy = (Player)this.MemberwiseClone();
			copy.Positions = (Positions == null) ? null : Positions.ToList();
			copy.UniformNumbers = (UniformNumbers == null) ? null : UniformNumbers.Select(un => un.CloneMe()).ToList();
			copy.BattingStats = (BattingStats == null) ?
				null : BattingStats.Select(stat => stat.CloneMe()).ToList();
			copy.FieldingStats = (FieldingStats == null) ?
				null : FieldingStats.Select(stat => stat.CloneMe()).ToList();
			copy.PitchingStats = (PitchingStats == null) ?
				null : PitchingStats.Select(stat => stat.CloneMe()).ToList();
			copy.Nicknames = (Nicknames == null) ? null : Nicknames.ToList();
			copy.BirthInfo = (this.BirthInfo == null) ? null : this.BirthInfo.CloneMe();
			copy.DeathInfo = (this.DeathInfo == null) ? null : this.DeathInfo.CloneMe();
			copy.HighSchools = (HighSchools == null) ? null : HighSchools.ToList();
			copy.Colleges = (Colleges == null) ? null : Colleges.ToList();
			copy.HallOfFame = (this.HallOfFame == null) ? null : this.HallOfFame.CloneMe();
			copy.Relatives = (Relatives == null) ? null : Relatives.Select(r => r.CloneMe()).ToList();
			copy.AlternateNames = (AlternateNames == null) ? null : AlternateNames.ToList();
			copy.Photos = (Photos == null) ? null : Photos.ToList();
			copy.TradingCards = (TradingCards == null) ? null : TradingCards.Select(c => c.CloneMe()).ToList();

			return copy;
		}

		/// <summary>
		/// A typed wrapper over Clone, so callers get a Player without casting.
		/// </summary>
		public Player CloneMe()
		{
			return (Player)this.Clone();
		}


		#endregion Instance Methods
		
	}

}

/*
 * Tests the site side of QuaviTor on three players parsed from the sample page: Johnny Doe, J.R.
 * Núñez with the same Houston seasons, and Bob Smith with those seasons moved to Seattle. It
 * checks the all-time and per-letter roster pages and the framed player pages written through
 * QuaviTor.FileCache's write cache. It also reads the roster back as player URLs and ids, turns
 * player names in text into links, and saves the players to the XML database and reads them back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace MileTix.Tests
{
    /// <summary>
    /// These tests share QuaviTor.FileCache's write cache and the player database, so they stay in
    /// one class, which xunit runs one test at a time.
    /// </summary>
    public class QuaviTorTests
    {
        static Player Parse(string commonName, string fullName, string houstonCode = "HOU")
        {
            // Every cell whose whole text is HOU gets the given code, so "SEA" moves the Houston
            // seasons to Seattle.
            return Pages.Player(Pages.PlayerHtml.Replace("<span>Johnny</span> Doe", commonName)
                .Replace("John Quincy Doe", fullName).Replace(">HOU<", ">" + houstonCode + "<"));
        }

        static List<Player> Players()
        {
            return new List<Player> { Pages.Player(), Parse("J.R. Núñez", "Juan Ramón Núñez"), Parse("Bob Smith", "Robert Smith", "SEA") };
        }

        static string Written(string relPath)
        {
            // Reads a page at its write-cache path.
            return File.ReadAllText(QuaviTor.FileCache.GetLocalWritePath(relPath));
        }

        [Fact]
        public void RosterAndPlayerPagesAreWrittenThroughTheWriteCache()
        {
            var players = Players();
            // An empty photo list, a missing birth record and a place with no state cover the
            // blank cases.
            players[0].Photos = new List<string>();
            players[1].BirthInfo = null;
            players[2].BirthInfo.PlaceOfBirth = "Havana";
            // Consecutive years print as 2004-05, a lone year as 2003, and none as an empty
            // string; with no Houston seasons Smith's main position code is PH.
            Assert.Equal("2004-05", QuaviTor.GetPlayerYearRanges(players[0], MLB.Team.HOU));
            Assert.Equal("", QuaviTor.GetPlayerYearRanges(players[2], MLB.Team.HOU));
            Assert.Equal("2003", QuaviTor.GetPlayerYearRanges(players[0], MLB.Team.NYY));
            Assert.Equal("P", QuaviTor.GetPlayerMainPositionCodes(players[0], MLB.Team.HOU));
            Assert.Equal("PH", QuaviTor.GetPlayerMainPositionCodes(players[2], MLB.Team.HOU));

            QuaviTor.WritePlayerRoster(players);
            var roster = Written("players/roster.html");
            // The roster's position and year cells are Houston's; Doe's birthplace splits into
            // Houston and TX, Núñez's cells are empty and Havana gets no state.
            Assert.Contains("<tr bgcolor=#ffffff><td align=left><a href=/players/Doe_Johnny.html target=_top>Johnny Doe</a></td><td>P</td><td>2004-05</td><td>Apr 1, 1975</td><td>Houston</td><td>TX</td></tr>", roster);
            Assert.Contains("<a href=/players/Nunez_JR.html target=_top>J.R. Núñez</a></td><td>P</td><td>2004-05</td><td></td><td></td><td></td></tr>", roster);
            Assert.Contains("<a href=/players/Smith_Bob.html target=_top>Bob Smith</a></td><td>PH</td><td></td><td>Apr 1, 1975</td><td>Havana</td><td></td></tr>", roster);
            // The roster links each initial's page, aaarostern.html for N; the N page shows its
            // letter as a plain cell and lists Nunez_JR but not Doe_Johnny, and Smith_Bob is on
            // the S page.
            Assert.Contains("<td><a href=aaarostern.html>N</a></td>", roster);
            Assert.True(roster.IndexOf("Doe_Johnny") < roster.IndexOf("Nunez_JR") && roster.IndexOf("Nunez_JR") < roster.IndexOf("Smith_Bob"));
            var rosterN = Written("players/aaarostern.html");
            Assert.Contains("Nunez_JR", rosterN);
            Assert.DoesNotContain("Doe_Johnny", rosterN);
            Assert.Contains("<td>N</td>", rosterN);
            Assert.Contains("Smith_Bob", Written("players/aaarosters.html"));

            // Only the first two players' pages are written; all three are given as the full list.
            QuaviTor.WritePlayerPages(players.Take(2), players);
            Assert.Contains("<frame src=/players/p/top/Doe_Johnny.html", Written("players/Doe_Johnny.html"));
            Assert.Contains("<font class=bannername>J.R. Núñez&nbsp;&nbsp;</font>", Written("players/p/top/Nunez_JR.html"));
            Assert.Contains("/players/p/timeline/Doe_Johnny.html target=frame>Timeline", Written("players/p/top/Doe_Johnny.html"));
            // With no photos, the top frame has no Photos link and no photos page is written.
            Assert.DoesNotContain("Photos", Written("players/p/top/Doe_Johnny.html"));
            Assert.False(File.Exists(QuaviTor.FileCache.GetLocalWritePath("players/p/photos/Doe_Johnny.html")));
            Assert.Contains("<b>Born:</b>  &nbsp;", Written("players/p/general/Nunez_JR.html"));
            var general = Written("players/p/general/Doe_Johnny.html");
            Assert.Contains("<b>Position:</b> P ", general);
            Assert.Contains("<b>Born:</b> Apr 1, 1975", general);
            // The Retrosheet link is built from the id doej101, and the Hall of Fame link from the
            // common name, hence doe-johnny.
            Assert.Contains("http://www.retrosheet.org/boxesetc/d/Pdoej101.htm", general);
            Assert.Contains("http://baseballhall.org/hof/doe-johnny", general);
            var stats = Written("players/p/stats/Doe_Johnny.html");
            Assert.Contains("Johnny Doe - Statistics", stats);
            Assert.Contains("180.1", stats);
            // 201.2 is the 605 outs of 2005.
            Assert.Contains("201.2", stats);
            var timeline = Written("players/p/timeline/Doe_Johnny.html");
            Assert.Contains("Traded by the New York Yankees to the Houston Astros", timeline);
            Assert.Contains("Granted Free Agency", timeline);
            // The draft is parsed but not expected on the timeline.
            Assert.DoesNotContain("Drafted", timeline);
            Assert.False(File.Exists(QuaviTor.FileCache.GetLocalWritePath("players/Smith_Bob.html")));
        }

        [Fact]
        public void TheRosterReadsBackAsPlayerUrls()
        {
            // Without a roster file, GetPlayerUrls returns null.
            File.Delete(QuaviTor.FileCache.GetLocalWritePath(QuaviTor.AllTimeRosterUrl));
            Assert.Null(QuaviTor.GetPlayerUrls());
            var players = Players();
            QuaviTor.WritePlayerRoster(players);
            var urls = QuaviTor.GetPlayerUrls();
            // Links come back absolute under the site's base, in roster order.
            Assert.Equal(new[] { "http://QuaviTor.example/players/Doe_Johnny.html", "http://QuaviTor.example/players/Nunez_JR.html", "http://QuaviTor.example/players/Smith_Bob.html" }, urls);
            Assert.Equal(new[] { "Doe_Johnny", "Nunez_JR", "Smith_Bob" }, urls.Select(QuaviTor.ParsePlayerIdFromUrl));
            // The id is the last name without accents, an underscore and the first name without
            // dots.
            Assert.Equal("Nunez_JR", QuaviTor.GenerateQuaviTorId("J.R.", "Núñez"));
            // Folders and backslashes are stripped, but only an .html name gives an id.
            Assert.Equal("x", QuaviTor.ParsePlayerIdFromUrl(@"F:\site\players\x.html"));
            Assert.Null(QuaviTor.ParsePlayerIdFromUrl("/players/x.htm"));

            QuaviTor.WritePlayerPage(players[1]);
            Assert.Contains("<frame src=/players/p/general/Nunez_JR.html", QuaviTor.GetPlayerHtml("Nunez_JR"));
            // A page written at the new URL is read too.
            QuaviTor.FileCache.WriteFile(QuaviTor.GetNewPlayerPageUrl("Newer_Page"), "new page");
            Assert.Equal("new page", QuaviTor.GetPlayerHtml("Newer_Page"));
            Assert.Equal("players/Old_Page.html", QuaviTor.GetOldPlayerPageUrl("Old_Page"));

            // A hand-written roster with an absolute link, a relative one with a fragment, and a
            // link outside players.
            QuaviTor.FileCache.WriteFile(QuaviTor.AllTimeRosterUrl, "<table><tbody>\n"
                + "<tr><td align=left><a href=http://QuaviTor.example/players/Abs_Link.html>A</a></td></tr>\n"
                + "<tr><td align=left><a href=Rel_Link.html#top>R</a></td></tr>\n"
                + "<tr><td align=left><a href=/managers/Mgr.html>M</a></td></tr>\n</tbody></table>");
            // The relative link is resolved under players with the fragment dropped, and the
            // managers link is left out.
            Assert.Equal(new[] { "http://QuaviTor.example/players/Abs_Link.html", "http://QuaviTor.example/players/Rel_Link.html" }, QuaviTor.GetPlayerUrls());
        }

        [Fact]
        public void PlayerNamesBecomeLinksOutsideExistingLinks()
        {
            var players = Players();
            var links = QuaviTor.GetPlayerNamesAndLinks(players).ToList();
            Assert.Contains(new KeyValuePair<string, string>("J R Nunez", "<a class=player href=/players/Nunez_JR.html target=_top>J R Nunez</a>"), links);
            Assert.Contains("JR Núñez", players[1].GetPossibleNames());
            // Keys are sorted longest first, so a longer name is matched before a shorter one
            // inside it.
            Assert.Equal(links.Select(l => l.Key.Length).OrderByDescending(n => n), links.Select(l => l.Key.Length));

            // The text after the named anchor gets a link, the name inside the existing link does
            // not, and J.R. Nunez keeps its spelling inside the new link.
            var html = QuaviTor.InsertLinksForPlayerNames("<a name=1></a>Johnny Doe met <a href=/x>Johnny Doe</a> and J.R. Nunez.", links);
            Assert.Equal("<a name=1></a><a class=player href=/players/Doe_Johnny.html target=_top>Johnny Doe</a> met <a href=/x>Johnny Doe</a> and "
                + "<a class=player href=/players/Nunez_JR.html target=_top>J.R. Nunez</a>.", html);
            // With a null list the text comes back unchanged.
            Assert.Equal("Bob Smith", QuaviTor.InsertLinksForPlayerNamesIntoNonHyperlinkText("Bob Smith", null));
            Assert.Equal("by <a class=player href=/players/Smith_Bob.html target=_top>Bob Smith</a>", QuaviTor.InsertLinksForPlayerNames("by Bob Smith", links));
            var son = Parse("Jose Cruz, Jr.", "Jose Luis Cruz");
            son.QuaviTorId = "Cruz_Jose_Jr";
            var cruz = QuaviTor.GetPlayerNamesAndLinks(new[] { Parse("Jose Cruz", "Jose Dilan Cruz"), son });
            // "Jose Cruz, Jr." links to the son as a whole, and the shorter name links only where
            // it stands alone.
            Assert.Equal("<a class=player href=/players/Cruz_Jose_Jr.html target=_top>Jose Cruz, Jr.</a> is the son of <a class=player href=/players/Cruz_Jose.html target=_top>Jose Cruz</a>.",
                QuaviTor.InsertLinksForPlayerNames("Jose Cruz, Jr. is the son of Jose Cruz.", cruz));

            players[1].Biography = "Nunez and J.R. Nunez";
            // Setting the biography puts the accents of the player's name back.
            Assert.Equal("Núñez and J.R. Núñez", players[1].Biography);
        }

        [Fact]
        public void PlayerDatabaseSavesAndReadsBackThePlayers()
        {
            var players = Players();
            QuaviTor.SavePlayers(players);
            Assert.True(File.Exists(Path.Combine(QuaviTor.PlayerDatabaseRoot, "Nunez_JR.xml")));
            // GetPlayers gives no set order, so the list is sorted by id before comparing, which
            // puts Núñez at index 1.
            var read = QuaviTor.GetPlayers().OrderBy(p => p.QuaviTorId).ToList();
            Assert.Equal(players.Select(p => p.ToXml()), read.Select(p => p.ToXml()));
            Assert.Equal("J.R. Núñez", read[1].CommonName);
        }
    }
}

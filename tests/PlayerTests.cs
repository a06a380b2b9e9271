/*
 * Tests player parsing from Baseball-Reference pages and the types it fills. From the sample page
 * and altered copies of it, the tests read names, bio, links, relatives, uniform numbers,
 * transactions and season stats. They also cover lookup by id through
 * BaseballReference.FileCache's read cache with the opponents' batting page, a lone batting table,
 * XML round trips, team seasons, and the relative, birth, death and Hall of Fame parsers. The id
 * and team-season lookups read pages that CachePlayerPage and TestDirectory.Write put in the read
 * cache.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace MileTix.Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// The example's page with another id and name, placed in BaseballReference.FileCache's
        /// read cache.
        /// </summary>
        internal static void CachePlayerPage(string id, string firstName, string lastName, string html = null)
        {
            // With no html given, the sample page is reused with only its common name swapped.
            html = html ?? Pages.PlayerHtml.Replace("<span>Johnny</span> Doe", "<span>" + firstName + "</span> " + lastName);
            // The file goes at the read-cache path of the player's page URL, where lookups by id
            // look for it.
            TestDirectory.Write(BaseballReference.FileCache.GetLocalReadPath(BaseballReference.GetPlayerPageUrl(id)), html);
        }

        static string OpponentRow(int year, string team, int games, int hits, int reachedOnError)
        {
            // One Batting Against row: the year header, the team and league cells, games and hits
            // among the counting cells, and reached-on-error as the last cell.
            return string.Format("<tr id=\"pitching_batting.{0}\" class=\"full\"><th>{0}</th><td>29</td><td>{1}</td><td>NL</td><td>180.1</td>", year, team)
                + string.Format("<td>{0}</td><td>760</td><td>690</td><td>80</td><td>{1}</td><td>30</td><td>3</td><td>20</td><td>5</td><td>2</td><td>60</td><td>150</td>", games, hits)
                + "<td>.246</td><td>.310</td><td>.390</td><td>.700</td><td>.280</td><td>95</td>"
                + string.Format("<td>12</td><td>5</td><td>4</td><td>3</td><td>4</td><td>{0}</td></tr>", reachedOnError);
        }

        [Fact]
        public void PlayerPageGivesNamesBioLinksTransactionsAndStats()
        {
            var player = Pages.Player();
            Assert.Equal("doejo01", player.BaseballReferenceId);
            Assert.Equal("Johnny Doe", player.CommonName);
            Assert.Equal("John Quincy Doe", player.FullName);
            Assert.Equal(new[] { "Dodo", "Q-Ball" }, player.Nicknames);
            Assert.Equal("@jdoe44", player.TwitterInfo.Handle);
            Assert.Equal("https://twitter.com/jdoe44", player.TwitterInfo.Url);
            Assert.Equal(new[] { Baseball.Position.Pitcher, Baseball.Position.Outfield }, player.Positions);
            Assert.Equal(Person.Handedness.Right, player.Bats);
            Assert.Equal(Person.Handedness.Left, player.Throws);
            Assert.Equal(74, player.HeightInInches);
            Assert.Equal(200, player.WeightInPounds);
            Assert.Equal(new DateTime(1975, 4, 1), player.BirthInfo.DateOfBirth);
            Assert.Equal("Houston, TX", player.BirthInfo.PlaceOfBirth);
            Assert.Equal(new DateTime(2020, 5, 6), player.DeathInfo.DateOfDeath);
            Assert.Equal("Austin, TX", player.DeathInfo.PlaceOfDeath);
            Assert.Equal("Oakwood Cemetery", player.DeathInfo.BurialSite);
            Assert.Equal("Austin, TX", player.DeathInfo.BurialCity);
            Assert.Equal(new[] { "Lamar HS" }, player.HighSchools);
            Assert.Equal(new[] { "Rice University", "Baylor University" }, player.Colleges);
            Assert.Equal(new DateTime(2004, 4, 6), player.Debut);
            Assert.Equal(new DateTime(2005, 10, 2), player.FinalGame);
            Assert.Equal(2004, player.RookieYear);
            Assert.Equal("DOH", player.Pronunciation);
            Assert.Equal(2015, player.HallOfFame.InductionYear);
            Assert.Equal(HallOfFame.InductionRoleType.Player, player.HallOfFame.InductionRole);
            Assert.Equal(HallOfFame.SelectionModeType.BBWAA, player.HallOfFame.SelectionMode);
            Assert.Equal(new[] { "Son of Bill Doe", "Brother of Jack Doe", "Brother of Jim Doe" }, player.Relatives.Select(r => r.ToString()));
            // Each relative keeps the link to its own page; the second is Jack Doe's.
            Assert.Equal("http://www.baseball-reference.com/players/d/doeja01.shtml", player.Relatives[1].Url);
            // Uniform numbers stay one per season here; the Houston #44 of 2004 and 2005 is not
            // merged.
            Assert.Equal(new[] { "2003-2003 NYY #27", "2004-2004 HOU #44", "2005-2005 HOU #44" }, player.UniformNumbers.Select(u => u.ToString()));
            Assert.Equal("http://sabr.org/bioproj/person/johnny-doe", player.SabrBioUrl);
            Assert.Equal("http://www.baseball-almanac.com/players/player.php?p=doejo01", player.BaseballAlmanacUrl);
            Assert.Equal("http://sportsillustrated.cnn.com/baseball/mlb/players/10956/", player.CnnSiUrl);
            Assert.Equal("http://baseball.espn.go.com/mlb/players/profile?statsId=1234", player.EspnUrl);
            Assert.Equal("doej101", player.RetrosheetId);
            Assert.Equal("http://www.thebaseballcube.com/players/D7XX0.shtml", player.BaseballCubeUrl);
            Assert.Equal("http://www.whatifsports.com/mlb-l/profile_player.asp?pid=99", player.WhatIfSportsUrl);
            Assert.Equal("http://thedeadballera.com/Obits/Doe.John.html", player.DeadballEraUrl);
            // The trade is dated 2004-01-01 with IsDateExact false, while the draft and free
            // agency dates are exact.
            Assert.Equal(new[] { "1996-06-05 True Drafted by the New York Yankees in the 1st round.", "2004-01-01 False Traded by the New York Yankees to the Houston Astros.", "2005-10-30 True Granted Free Agency." },
                player.TradesAndTransactions2.Select(t => t.Date.ToString("yyyy-MM-dd") + " " + t.IsDateExact + " " + t.Text));

            Assert.Equal(new[] { "2003 NYY 45 12", "2004 HOU 18 3", "2005 HOU 9 2" }, player.BattingStats.Select(s => s.Year + " " + s.Team + " " + s.AtBats + " " + s.Hits));
            Assert.Equal(new[] { "1 1 0", "0 0 1", "0 0 1" }, player.BattingStats.Select(s => s.GroundedIntoDoublePlays + " " + s.HitByPitch + " " + s.SacrificeBunts));
            // 541 outs are the 180.1 innings of 2004 (180 × 3 + 1), and 605 outs are 201.2
            // innings.
            Assert.Equal(new[] { "2004 HOU 10 541 3 1 760", "2005 HOU 12 605 0 2 830" },
                player.PitchingStats.Select(s => s.Year + " " + s.Team + " " + s.Wins + " " + s.OutsPitched + " " + s.Holds + " " + s.BlownSaves + " " + s.BattersFaced));
            Assert.Equal(1, player.PitchingStats[1].Saves);
            // The plain sample page has no Batting Against link, so no opponents' stats are
            // attached.
            Assert.Null(player.PitchingStats[0].OpposingBatterStats);
            // Fielding keeps one row per season, team and position, so Houston 2005 has both a
            // Pitcher row and a LeftField row.
            Assert.Equal(new[] { "2003 NYY Outfield 330 0", "2004 HOU Pitcher 541 1", "2005 HOU Pitcher 605 2", "2005 HOU LeftField 9 0" },
                player.FieldingStats.Select(s => s.Year + " " + s.Team + " " + s.Position + " " + s.OutsPlayed + " " + s.Pickoffs));

            // A trailing ';' after the relatives, a one-season number, a blank innings cell and a
            // pitching row of an unknown team, which is skipped.
            player = Pages.Player(Pages.PlayerHtml.Replace("Jim Doe</a></p>", "Jim Doe</a>;</p>")
                .Replace("data-tip=\"2004-2004 HOU\"", "data-tip=\"2004 HOU\"").Replace("<td>180.1</td><td>170</td>", "<td></td><td>170</td>")
                .Replace("2005</th><td>30</td><td>HOU</td><td>NL</td><td>12</td>", "2005</th><td>30</td><td>XYZ</td><td>NL</td><td>12</td>"));
            // The trailing ';' adds no fourth relative.
            Assert.Equal(3, player.Relatives.Count);
            // A tip with one year, "2004 HOU", becomes the span 2004-2004.
            Assert.Equal("2004-2004 HOU #44", player.UniformNumbers[1].ToString());
            // The blank innings cell gives 0 outs, and the 2005 row of team XYZ is dropped,
            // leaving only 2004.
            Assert.Equal(new[] { "2004 0" }, player.PitchingStats.Select(s => s.Year + " " + s.OutsPitched));
            int end;
            // The header row has no closing </tr>, and the parse returns null.
            Assert.Null(BaseballReference.ParseTableHeaders("<thead><tr><th>Year</th></thead><tbody><tr><td>2004</td></tr>", 0, out end));
        }

        [Fact]
        public void PlayerByIdReadsItsPagesFromTheCacheWithOpponentsBatting()
        {
            // The added paragraph under Standard Pitching links to the player's Batting Against
            // page.
            var html = Pages.PlayerHtml.Replace("<h2>Standard Pitching</h2>",
                "<h2>Standard Pitching</h2>\n<p>Pitching Finders & Advanced Stats</p><p><a href=\"/players/o/oppba01-pitch.shtml\">Batting against</a></p>");
            CachePlayerPage("oppba01", null, null, html);
            // The opponents' page holds Houston 2004, a minors row, a 2005 TOT row and Houston
            // 2005, in that order.
            TestDirectory.Write(BaseballReference.FileCache.GetLocalReadPath("/players/o/oppba01-pitch.shtml"),
                "<h2>Batting Against -- Pitching</h2><table><tbody>\n" + OpponentRow(2004, "HOU", 30, 170, 7) + "\n"
                + "<tr id=\"pitching_batting.2005\" class=\"minors\"><td>x</td></tr>\n" + OpponentRow(2005, "TOT", 32, 1, 1) + "\n"
                + OpponentRow(2005, "HOU", 32, 180, 4) + "\n</tbody></table>");

            var player = Player.FromBaseballReference("oppba01");
            Assert.Equal("oppba01", player.BaseballReferenceId);
            Assert.Equal("Johnny Doe", player.CommonName);
            var opponents = player.PitchingStats.Select(s => s.OpposingBatterStats).ToList();
            // Only the two Houston rows are read (games 30 and 32, hits 170 and 180, reached on
            // error 7 and 4), so the minors and TOT rows are passed over.
            Assert.Equal(new[] { 30, 32 }, opponents.Select(o => o.Games));
            Assert.Equal(new[] { 170, 180 }, opponents.Select(o => o.Hits));
            Assert.Equal(new[] { 7, 4 }, opponents.Select(o => o.ReachedOnError));
            // 12 and 5 are the first two of the last six cells of the 2004 row.
            Assert.Equal(12, opponents[0].GroundedIntoDoublePlays);
            Assert.Equal(5, opponents[0].StolenBases);
        }

        [Fact]
        public void BattingRowWithATeamCodeOutsideTheTableResolvesByYear()
        {
            // The 2003 New York row is moved to 2004 and given the code NYA.
            var row = Regex.Match(Pages.PlayerHtml, "<tr id=\"batting_standard.2003\".*?</tr>").Value
                .Replace("2003", "2004").Replace("<td>NYY</td>", "<td>NYA</td>");
            var stats = YearTeamBattingStats.FromBaseballReferencePlayerPage("<h2>Standard Batting</h2><table><tbody>\n" + row + "\n</tbody></table>");
            // NYA resolves to the Yankees for 2004.
            Assert.Equal(MLB.Team.NYY, stats.Single().Team);
            Assert.Equal(2004, stats[0].Year);
            // A page with no Standard Batting table gives null, while a table whose only row has
            // an unknown team gives an empty list.
            Assert.Null(YearTeamBattingStats.FromBaseballReferencePlayerPage("<h2>Standard Pitching</h2>"));
            Assert.Empty(YearTeamBattingStats.FromBaseballReferencePlayerPage("<h2>Standard Batting</h2><table><tbody>\n" + row.Replace("<td>NYA</td>", "<td>XYZ</td>") + "\n</tbody></table>"));
        }

        [Fact]
        public void PlayerXmlRoundTripsInMemoryAndOnDisk()
        {
            var player = Pages.Player();
            var xml = player.ToXml();
            Assert.Equal(xml, Player.FromXml(xml).ToXml());
            // A relative path, so the file lands in an xml folder under the working directory.
            var path = Path.Combine("xml", "doe.xml");
            Assert.True(player.SaveToXmlFile(path));
            var read = Player.FromXmlFile(path);
            Assert.Equal(xml, read.ToXml());
            Assert.Equal(541, read.PitchingStats[0].OutsPitched);
            // An empty nickname list comes back from XML as null.
            Assert.Null(Player.FromXml(new Player { CommonName = "X", Nicknames = new System.Collections.Generic.List<string>() }.ToXml()).Nicknames);
        }

        static string TeamTable(string title, params string[] ids)
        {
            // A team table: a title, one header row, a linked row per id under /players/<first
            // letter>/, and a Team Totals row.
            return "<h2>" + title + "</h2><table><thead><tr><th>Name</th></tr></thead><tbody>\n"
                + string.Concat(ids.Select(id => "<tr><th><a href=\"/players/" + id[0] + "/" + id + ".shtml\">" + id + "</a></th><td>1</td></tr>\n"))
                + "<tr><th>Team Totals</th></tr>\n</tbody></table>\n";
        }

        [Fact]
        public void TeamSeasonLoadsEachListedPlayerOnce()
        {
            // Both player pages and the 2004 Houston page are cached before the season is loaded.
            CachePlayerPage("roeja01", "Jake", "Roe");
            CachePlayerPage("smibo01", "Bob", "Smith");
            var page = TeamTable("Team Batting", "smibo01", "roeja01")
                + TeamTable("Team Pitching", "roeja01")
                + TeamTable("Team Fielding", "smibo01", "roeja01");
            TestDirectory.Write(BaseballReference.FileCache.GetLocalReadPath(BaseballReference.GetTeamSeasonPageUrl(MLB.Team.HOU, 2004)), page);

            // Washington's URL uses WSN.
            Assert.Equal("http://www.baseball-reference.com/teams/WSN/2010.shtml", BaseballReference.GetTeamSeasonPageUrl(MLB.Team.WSH, 2010));
            var season = Season.FromBaseballReference(MLB.Team.HOU, 2004);
            Assert.Equal("2004 Houston Astros", season.ToString());
            // Each player appears once though listed in two or three tables, and Jake Roe comes
            // first.
            Assert.Equal(new[] { "Jake Roe", "Bob Smith" }, season.Players.Select(p => p.CommonName));

            // A player whose page cannot be read leaves the season with no players.
            CachePlayerPage("badpl01", null, null, "<html><body>gone</body></html>");
            // One player's page cannot be parsed, so the season gets no player list at all but
            // still has its team.
            season = Season.FromBaseballReferenceHtml(MLB.Team.HOU, 2004, page.Replace("smibo01", "badpl01"));
            Assert.Equal(MLB.Team.HOU, season.Team);
            Assert.Null(season.Players);
        }

        [Fact]
        public void RelativesParseFormatAndInvert()
        {
            // Parsing ignores case, takes Cousin from "Cousin & Brother", and gives -1, no defined
            // value, for "Twin Brother".
            Assert.Equal(Relationship.GreatGrandson, Relative.ParseRelationship("Great Grandson"));
            Assert.Equal(Relationship.Brother, Relative.ParseRelationship("brother"));
            Assert.Equal(Relationship.Cousin, Relative.ParseRelationship("Cousin & Brother"));
            Assert.Equal((Relationship)(-1), Relative.ParseRelationship("Twin Brother"));
            Assert.Equal("Great Uncle", Relative.FormatRelationship(Relationship.GreatUncle));
            // The opposite of Son is Father, Cousin is its own opposite, and Great Uncle turns
            // into Great Nephew.
            Assert.Equal(Relationship.Father, Relative.GetOppositeRelationship(Relationship.Son));
            Assert.Equal(Relationship.Cousin, Relative.GetOppositeRelationship(Relationship.Cousin));
            Assert.Equal(Relationship.GreatNephew, Relative.GetOppositeRelationship(Relationship.GreatUncle));
            Assert.Equal("Nephew of <a href=/u>Al</a>", new Relative { Name = "Al", Relationship = Relationship.Nephew, Url = "/u" }.ToHtml());
        }

        [Fact]
        public void BirthDeathAndHallOfFameParts()
        {
            int end;
            // The date comes from data-birth, 1960-02-29, and the place joins the linked town and
            // the country after &nbsp;.
            var birth = BirthInfo.FromBaseballReferenceHtml("<span itemprop=\"birthDate\" id=\"necro-birth\" data-birth=\"1960-02-29\">Feb 29</span> in <a href=\"/x\">Ponce</a>,&nbsp;Puerto Rico</span>", 0, out end);
            Assert.Equal(new DateTime(1960, 2, 29), birth.DateOfBirth);
            Assert.Equal("Ponce, Puerto Rico", birth.PlaceOfBirth);
            Assert.Null(BirthInfo.FromBaseballReferenceHtml("<p>no birth</p>", 0, out end));
            // A known country name is shortened; other text is returned as is.
            Assert.Equal("AU", BirthInfo.AbbreviateCountry("Australia"));
            Assert.Equal("Texas", BirthInfo.AbbreviateCountry("Texas"));

            var death = DeathInfo.FromBaseballReferenceHtml("<span data-death=\"2001-07-04\"></span><span itemprop=\"deathPlace\">in Waco, TX</span>"
                + "<strong><a href=\"/bio/#all_location-of-burial\">Buried</a>:</strong> Rest Haven, Waco, Waco</p>", 0, out end);
            // The leading "in " is dropped; the burial text "Rest Haven, Waco, Waco" gives the
            // site Rest Haven and the city "Waco, TX".
            Assert.Equal("Waco, TX", death.PlaceOfDeath);
            Assert.Equal("Rest Haven", death.BurialSite);
            Assert.Equal("Waco, TX", death.BurialCity);
            Assert.Null(DeathInfo.FromBaseballReferenceHtml("<p>alive</p>", 0, out end));

            var hof = HallOfFame.FromBaseballReferenceHtml("<strong><a href=\"/awards/hof.shtml\">Hall of Fame</a>:</strong> Inducted as Manager in 1999. (Voted by Veterans)</p>", 0, out end);
            Assert.Equal(1999, hof.InductionYear);
            Assert.Equal(HallOfFame.InductionRoleType.Manager, hof.InductionRole);
            // "Voted by Veterans" maps to no known selection mode.
            Assert.Equal(HallOfFame.SelectionModeType.Unknown, hof.SelectionMode);
            Assert.Null(HallOfFame.FromBaseballReferenceHtml("<p>none</p>", 0, out end));
            // The default URL joins the lowercased last and first names with a hyphen.
            Assert.Equal("http://baseballhall.org/hof/doe-john", HallOfFame.GetDefaultPlayerUrl("John", "Doe"));
            Assert.Equal("http://sabr.org/bioproj/person/abc", Sabr.GetPlayerPageUrl("abc"));

            var player = Pages.Player();
            Assert.True(player.IsDeceased && player.IsInHallOfFame);
            // Born 1975-04-01 and died 2020-05-06, after the birthday, so 45.
            Assert.Equal(45, player.AgeAtDeath);
        }
    }
}

/*
 * Tests the MLB franchise tables. Every team's full name and nickname must resolve back to it in
 * each season from its first through the current year. Names, divisions and leagues change by
 * year, and Baseball-Reference team codes map through BrTeamToMlbTeam. A standings page becomes an
 * HTML division table: the test writes a hand-built page to disk, reads it through a file URI, and
 * expects the elimination column only from September on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace MileTix.Tests
{
    public class MLBTests
    {
        [Fact]
        public void EveryTeamsNamesResolveBackToItInEveryYear()
        {
            // Misses are collected and asserted once, so one run lists every name and year that
            // fails to map back.
            var misses = new List<string>();
            foreach (MLB.Team team in Enum.GetValues(typeof(MLB.Team)))
            {
                for (int year = MLB.InauguralYear(team); year <= DateTime.Now.Year; year++)
                {
                    var full = MLB.FullTeamName(team, year);
                    var nickname = MLB.TeamNickname(team, year);
                    if (MLB.GetTeamCode(full, year) != team)
                        misses.Add(full + " " + year);
                    // Boston's placeholder nickname of 1876-82 is not a name of its own.
                    if (nickname != "NL Team" && MLB.GetTeamCode(nickname, year) != team)
                        misses.Add(nickname + " " + year);
                }
            }
            Assert.Empty(misses);
        }

        [Fact]
        public void FranchiseFactsByYear()
        {
            Assert.Equal("Brooklyn Dodgers", MLB.FullTeamName(MLB.Team.LAD, 1950));
            Assert.Equal("Montreal", MLB.CityName(MLB.Team.WSH, 2004));
            Assert.Equal("Colt .45s", MLB.TeamNickname("Houston", 1963));
            // Surrounding spaces are ignored; New York gives the Yankees in 1960 but InvalidTeam
            // in 1970.
            Assert.Equal(MLB.Team.NYY, MLB.GetTeamCode(" New York ", 1960));
            Assert.Equal(MLB.InvalidTeam, MLB.GetTeamCode("New York", 1970));
            // A nickname can map to different clubs in different years, an unknown one gives
            // InvalidTeam, and three-letter codes such as NYA are accepted too.
            Assert.Equal(MLB.Team.HOU, MLB.GetTeamCode("Colts", 1963));
            Assert.Equal(MLB.Team.CHC, MLB.GetTeamCode("Colts", 1895));
            Assert.Equal(MLB.InvalidTeam, MLB.GetTeamCode("Sounds", 2000));
            Assert.Equal(MLB.Team.NYY, MLB.GetTeamCode("NYA", 1905));
            Assert.Equal(1962, MLB.InauguralYear(MLB.Team.HOU));
            // Houston is NL Central through 2012 and AL West from 2013; the Milwaukee and Detroit
            // pairs sit on each side of their years of change.
            Assert.Equal(MLB.Division.NLC, MLB.ToDivision(MLB.Team.HOU, 2012));
            Assert.Equal(MLB.Division.ALW, MLB.ToDivision(MLB.Team.HOU, 2013));
            Assert.Equal(new[] { MLB.Division.ALW, MLB.Division.ALE, MLB.Division.ALC, MLB.Division.ALE, MLB.Division.ALC },
                new[] { (MLB.Team.MIL, 1971), (MLB.Team.MIL, 1972), (MLB.Team.MIL, 1995), (MLB.Team.DET, 1997), (MLB.Team.DET, 1998) }.Select(t => MLB.ToDivision(t.Item1, t.Item2)));
            Assert.Equal("AL West", MLB.DivisionName(MLB.Division.ALW));
            Assert.Equal("AL Western Division", MLB.FullDivisionName(MLB.Division.ALW));
            Assert.Equal("NL Central Division", MLB.FullDivisionName(MLB.Division.NLC));
            Assert.Equal(MLB.League.AL, MLB.ToLeague(MLB.Division.ALE));
            Assert.Equal(MLB.League.AL, MLB.ToLeague(MLB.Team.MIL, 1997));
            Assert.Equal(MLB.League.NL, MLB.ToLeague(MLB.Team.MIL, 1998));
            Assert.Equal("National League", MLB.LeagueName(MLB.League.NL));
            // Names are read in the enum's declared order, so this also pins that order.
            Assert.Equal(new[] { "Spring Training", "Regular Season", "Wild Card Game", "Division Series", "League Championship Series", "World Series" },
                Enum.GetValues(typeof(MLB.SeriesType)).Cast<MLB.SeriesType>().Select(MLB.SeriesTypeName));
        }

        [Fact]
        public void BaseballReferenceCodesFollowTheProjectsTable()
        {
            Assert.Equal(MLB.Team.SD, MLB.FromBaseballReferenceTeamCode("SD", 2010));
            Assert.Equal(MLB.Team.NYY, MLB.FromBaseballReferenceTeamCode("NYA", 2010));
            foreach (var pair in BaseballReference.BrTeamToMlbTeam)
                Assert.Equal(pair.Value, MLB.FromBaseballReferenceTeamCode(pair.Key, 1990));
        }

        static string StandingsRow(string team, params string[] cells)
        {
            // One standings row: a team cell with a logo link and a name link, then a plain cell
            // per value.
            return "<tr class=\"row\"><td class=\"team\"><a href=\"/mlb/teams/X\"><span>logo</span></a><div><a href=\"/mlb/teams/X\">" + team + "</a></div></td>"
                + string.Concat(cells.Select(c => "<td class=\"cell\">" + c + "</td>")) + "</tr>\n";
        }

        [Fact]
        public void StandingsPageGivesTheDivisionTable()
        {
            var link = "<a href=\"/mlb/teams/HOU/houston-astros\">Houston</a>";
            // Houston's row links to its team page and carries a fifteenth cell; games-behind
            // values cover a dash, 5.0 and halves.
            var page = "<html>" + link + link + "<table><tr><th>Team</th><th>W</th></tr>\n"
                + StandingsRow("Houston", "90", "60", ".600", "—", "700", "600", "+100", "50-25", "40-35", "20-10", "20-10", "40-30", "7-3", "W2", "extra")
                .Replace("/mlb/teams/X", "/mlb/teams/HOU/houston-astros")
                + StandingsRow("Seattle", "85", "65", ".567", "5.0", "650", "640", "+10", "45-30", "40-35", "20-10", "20-10", "35-35", "5-5", "L1")
                + StandingsRow("L.A. Angels", "80", "70", ".533", "10.5", "600", "620", "-20", "40-35", "40-35", "20-10", "20-10", "30-40", "4-6", "L3")
                + StandingsRow("Texas", "60", "89", ".403", "0.5", "500", "700", "-200", "30-45", "30-44", "10-20", "10-20", "30-40", "2-8", "L5")
                + "</table></html>";
            var path = Path.GetFullPath(TestDirectory.Write("standings.html", page));

            var html = MLB.GetStandingsHtml(new Uri(path).AbsoluteUri);
            // Only team rows start with <tr><td, so the count leaves out headers and other lines.
            var rows = html.Split('\n').Where(line => line.StartsWith("<tr><td")).ToList();
            Assert.Equal(4, rows.Count);
            // The first team's name and wins are bold and its name links to its club site; its
            // dash becomes a bold &ndash; and the fifteenth cell is not copied.
            Assert.StartsWith("<tr><td align=left><a href=http://astros.com target=_blank><b>Houston</b></a></td><td align=right><b>90</b></td>", rows[0]);
            Assert.Contains("<td align=right><b>&ndash;</b></td>", rows[0]);
            Assert.DoesNotContain("extra", rows[0]);
            // L.A. Angels is shown as Anaheim, 10.5 as 10&frac12;, 0.5 as a bare &frac12; and 5.0
            // as 5.
            Assert.Contains(">Anaheim</a></td>", rows[2]);
            Assert.Contains("<td align=right>10&frac12;</td>", rows[2]);
            Assert.Contains("<td align=right>&frac12;</td>", rows[3]);
            Assert.Contains("<td align=right>5</td>", rows[1]);
            // The E# column depends on the current month, so each check expects true or false by
            // when the test runs.
            var september = DateTime.Now.Month >= 9;
            Assert.Equal(september, html.Contains("<th align=right class=st0>E#</th>"));
            // Seattle's number takes the leader's 90 wins and Seattle's own 65 losses; Texas, at
            // 89 losses, shows E.
            Assert.Equal(september, rows[1].EndsWith("<td align=right>L1</td><td align=right>" + MLB.GetEliminationNumber(90, 65) + "</td></tr>"));
            Assert.Equal(september, rows[3].EndsWith("<td align=right>E</td></tr>"));
            // The Record overload with the leader at 90 wins and the other club at 65 losses gives
            // 8; the three-number form with 30, 30 and 58 gives -1.
            Assert.Equal(8, MLB.GetEliminationNumber(new Record(90, 60), new Record(70, 65)));
            Assert.Equal(-1, MLB.GetEliminationNumber(30, 30, 58));
        }
    }
}

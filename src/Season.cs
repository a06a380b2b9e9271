/*
 * Builds one team's roster for one year from a season page's HTML, which is read through a file
 * cache or passed in directly. Player ids are pulled from the batting, pitching and fielding
 * tables by plain string searches, merged without duplicates, sorted, and each loaded as a Player.
 * Exceptions are caught and written to Trace rather than rethrown, so callers see null instead of
 * an error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MileTix {
    [Serializable]
    public class Season {
        public List<Player> Players { get; private set; }
        public int Year { get; private set; }
        public MLB.Team Team { get; private set; }

        public static Season FromBaseballReference(MLB.Team team, int year, bool refresh = false) {
            Season season = null;
            string url = BaseballReference.GetTeamSeasonPageUrl(team, year);
            // The refresh flag is passed on to this cache read and, through the parser, to every
            // player load.
            string html = BaseballReference.FileCache.ReadFile(url, refresh);

            season = FromBaseballReferenceHtml(team, year, html, refresh);

            return season;
        }

        public static Season FromBaseballReferenceHtml(MLB.Team team, int year, string html, bool refresh = false) {
            Debug.Assert(html != null);
            Season season = null;

            html = Utils.NormalizeLineEndings(html);

            do {
                try {
                    // A null list (a player failed to load) leaves the season with no players.
                    var players = ParseBaseballReferenceForPlayers(html, refresh)?.ToList();

                    season = new Season {
                        Team = team,
                        Year = year,
                        Players = players
                    };
                } catch (Exception e) {
                    Trace.WriteLine(string.Format("Exception: {0}", e.Message));
                    // Debug.Assert below only fires in debug builds, so elsewhere a null season is
                    // returned.
                    season = null;
                }
            } while (false);

            Debug.Assert(season != null);
            return season;
        }

        public override string ToString() {
            return string.Format("{0} {1}", Year, MLB.FullTeamName(Team, Year));
        }

        static IEnumerable<Player> ParseBaseballReferenceForPlayers(string html, bool refresh = false) {
            Debug.Assert(html != null);

            //collect the player ids from the Team Batting, Team Pitching and Team Fielding sections
            var battersInTeam = ParsePlayerIdsFromTable(html, "<h2>Team Batting", "Team Totals");
            var pitchersInTeam = ParsePlayerIdsFromTable(html, "<h2>Team Pitching", "Team Totals");
            var fieldersInTeam = ParsePlayerIdsFromTable(html, "<h2>Team Fielding", "</tbody>");

            // A player listed in both batting and fielding yields one id; ids are sorted by the
            // default string comparer.
            var uniqueIdsInTeam = battersInTeam.Concat(pitchersInTeam).Concat(fieldersInTeam).Distinct().OrderBy(id => id).ToList();

            List<Player> players = null;
            do {
                try {
                    // A single failing player load discards the whole list, and null is returned.
                    players = uniqueIdsInTeam.Select(id => Player.FromBaseballReference(id, refresh)).ToList();
                } catch (Exception e) {
                    Trace.WriteLine(string.Format("Exception: {0}", e.Message + "\n" + e.StackTrace));
                }
            } while (false);
            return players;
        }

        private static IEnumerable<string> ParsePlayerIdsFromTable(string html, string start, string end) {
            int start_of_team = html.IndexOf(start);
            Debug.Assert(start_of_team >= 0);
            // The end marker is searched only after the section header, so an earlier "Team
            // Totals" is not matched.
            int end_of_team = html.IndexOf(end, start_of_team);
            int team_batter_start = html.IndexOf("<tbody>", start_of_team);
            return ParsePlayerIdsFromTable(html, team_batter_start, end_of_team);
        }

        private static IEnumerable<string> ParsePlayerIdsFromTable(string html, int tableStart, int tableEnd) {
            var ids = new List<string>();

            int current = tableStart;
            // Scans rows only until tableEnd; a row with no player link before tableEnd (or at all)
            // ends the scan for the whole table.
            while (((current = html.IndexOf("<tr", current)) >= 0) && (current < tableEnd)) {
                // Three searches are chained: find the player link, check it lies inside the
                // table, then move to the slash that follows the subdirectory after "/players/".
                // For "/players/q/abc01.shtml", current lands on the slash after "q".
                if (((current = html.IndexOf("<a href=\"/players/", current)) < 0) || (current >= tableEnd) || ((current = html.IndexOf("/", current + ("<a href=\"/players/").Length)) >= tableEnd)) {
                    break;
                }
                // The increment steps past that slash, so the id is the text up to ".shtml",
                // "abc01" in the example.
                int next = html.IndexOf(".shtml", ++current);
                var id = html.Substring(current, next - current);
                ids.Add(id);
            }

            return ids;
        }

        public Season() {
        }
    }
}

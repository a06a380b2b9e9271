/*
 * Runs the library end to end on one saved Baseball-Reference player page. It parses the page,
 * gives the player a site id, and prints names, positions, handedness, birth, the years with each
 * team and career batting and pitching totals. It then saves the player to the XML database,
 * writes the all-time roster and the player's pages, and prints the full path of each output. The
 * page path is the first argument, or else doejo01.shtml beside the executable rather than in the
 * working directory.
 */
using System;
using System.IO;
using System.Linq;

namespace MileTix.Example
{
    /// <summary>
    /// The library's one short example: parses a saved Baseball-Reference player page, prints a
    /// summary, saves the player to the XML database and writes the site's roster and player pages
    /// under the working directory.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var path = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "doejo01.shtml");
            // The page's file name is the player's Baseball-Reference id.
            var player = Player.FromBaseballReferenceHtml(path, File.ReadAllText(path));
            // The id has to be set before the saving and writing below, since the database file
            // name and the page URLs are built from it.
            player.QuaviTorId = QuaviTor.GenerateQuaviTorId(player);

            Console.WriteLine("{0} ({1}), id {2}", player.CommonName, player.FullName, player.QuaviTorId);
            // Positions may be null, in which case an empty sequence is joined and the line prints
            // no positions.
            Console.WriteLine("Positions: {0}", string.Join(", ", (player.Positions ?? Enumerable.Empty<Baseball.Position>()).Select(p => p.GetPositionName())));
            Console.WriteLine("Bats {0}, throws {1}; born {2:MMM d, yyyy} in {3}", player.Bats, player.Throws, player.BirthInfo.DateOfBirth, player.BirthInfo.PlaceOfBirth);
            foreach (MLB.Team team in Enum.GetValues(typeof(MLB.Team)))
            {
                if (player.PlayedForTeam(team))
                    Console.WriteLine("  {0}: {1}", team, QuaviTor.GetPlayerYearRanges(player, team));
            }
            var batting = player.TotalBattingStats;
            // A null total is skipped, so a player lacking batting or pitching rows prints only
            // the other line.
            if (batting != null)
                Console.WriteLine("Batting: {0} G, {1} AB, {2} H, {3} HR, {4} BA", batting.Games, batting.AtBats, batting.Hits, batting.HomeRuns, batting.FormattedBattingAverage);
            var pitching = player.TotalPitchingStats;
            if (pitching != null)
                Console.WriteLine("Pitching: {0}-{1}, {2} IP, {3} ERA, {4} SO", pitching.Wins, pitching.Losses, pitching.FormattedInningsPitched, pitching.FormattedEarnedRunAverage, pitching.Strikeouts);

            var players = new[] { player };
            QuaviTor.SavePlayers(players);
            QuaviTor.WritePlayerRoster(players);
            // The first list picks whose pages are written and the second is the full set of
            // players; here both hold the one player.
            QuaviTor.WritePlayerPages(players, players);
            // GetFullPath resolves the database root and the write-cache paths against the working
            // directory.
            Console.WriteLine("Player database: {0}", Path.GetFullPath(Path.Combine(QuaviTor.PlayerDatabaseRoot, player.QuaviTorId + ".xml")));
            Console.WriteLine("Roster:          {0}", Path.GetFullPath(QuaviTor.FileCache.GetLocalWritePath(QuaviTor.AllTimeRosterUrl)));
            Console.WriteLine("Player page:     {0}", Path.GetFullPath(QuaviTor.FileCache.GetLocalWritePath(QuaviTor.GetOldPlayerPageUrl(player.QuaviTorId))));
        }
    }
}

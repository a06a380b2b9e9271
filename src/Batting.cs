/*
 * Holds one player's counting batting statistics, computes rate statistics from them on every
 * read, and builds such records from rows taken from Baseball-Reference player pages. BattingStats
 * stores the raw counts. Each rate sits behind a matching validity flag, so a zero denominator
 * yields 0 instead of failing, and the rate and flag together go to Baseball.FormatPercentage for
 * display. Records combine with + and Sum, and they are filled from positional string lists whose
 * column order is fixed in the two FromStringList methods. YearTeamBattingStats adds a year and a
 * team; its HTML readers find a table, filter its rows, resolve the team, and pass the remaining
 * cells to the matching list parser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace MileTix
{
    // Terminology
    //  G   - games
    //  AB  - at bats
    //  PA  - plate appearances
    //  RS  - runs scored
    //  H   - hits
    //  2B  - doubles
    //  3B  - triples
    //  HR  - home runs
    //  RBI - runs batted in
    //  SO  - strikeouts
    //  BB  - walks
    //  IBB - intentional walks
    //  HBP - hit by pitch
    //  SF  - sacrifice flys
    //  SH  - sacrifice bunts
    //  GDP - grounded into double plays
    //  SB  - stolen bases
    //  CS  - caught stealing
    //  ROE - reached on error
    [Serializable]
    public class BattingStats
    {
        /// <summary>
        /// The counting fields are independent settable integers and nothing enforces relations
        /// between them. For example, Singles goes negative if a source supplies more extra-base
        /// hits than hits.
        /// </summary>
        public int Games { get; set; }
        public int AtBats { get; set; }
        public int PlateAppearances { get; set; }
        public int RunsScored { get; set; }
        public int Hits { get; set; }
        public int Doubles { get; set; }
        public int Triples { get; set; }
        public int HomeRuns { get; set; }
        public int RunsBattedIn { get; set; }
        public int Strikeouts { get; set; }
        public int BasesOnBalls { get; set; }
        public int IntentionalBasesOnBalls{ get; set; }
        public int HitByPitch { get; set; }
        public int SacrificeFlies { get; set; }
        public int SacrificeBunts { get; set; }
        public int GroundedIntoDoublePlays { get; set; }
        public int StolenBases { get; set; }
        public int CaughtStealing { get; set; }
        public int ReachedOnError { get; set; }
        /// <summary>
        /// Derived on each read rather than stored. Example: 150 hits, 30 doubles, 5 triples and 20
        /// home runs give 150 - 30 - 5 - 20 = 95 singles.
        /// </summary>
        public int Singles
        {
            get 
            { 
                return this.Hits - this.Doubles - this.Triples - this.HomeRuns; 
            }
        }

        /// <summary>
        /// Weights each hit by the bases it is worth. With the singles example: 95 + 2*30 + 3*5 +
        /// 4*20 = 95 + 60 + 15 + 80 = 250 total bases.
        /// </summary>
        public int TotalBases
        {
            get
            {
                return this.Singles + 
                       (2 * this.Doubles) + 
                       (3 * this.Triples) + 
                       (4 * this.HomeRuns);
            }
        }

        /// <summary>
        /// Uses the same test as IsSluggingPercentageValid, because both rates divide by at-bats.
        /// </summary>
        public bool IsBattingAverageValid
        {
            get
            {
                return this.AtBats > 0;
            }
        }

        /// <summary>
        /// Both operands are cast to float so that 150 hits in 500 at-bats gives 0.3; integer
        /// division would give 0. With no at-bats the result is 0, so only IsBattingAverageValid
        /// tells a real .000 from an empty record.
        /// </summary>
        public float BattingAverage
        {
            get
            {
                return this.IsBattingAverageValid ? 
                    (float)this.Hits / (float)this.AtBats : 
                    0;
            }
        }

        /// <summary>
        /// Passes the validity flag along with the value. Every Formatted property below uses the
        /// same pairing of a rate with its own flag.
        /// </summary>
        public string FormattedBattingAverage
        {
            get
            {
                return Baseball.FormatPercentage(this.BattingAverage,
                                                 this.IsBattingAverageValid);
            }
        }

        /// <summary>
        /// Declared float even though its parts are ints, which makes the division in
        /// OnBasePercentage a floating division. Example: 150 hits + 60 walks + 5 hit-by-pitch =
        /// 215.
        /// </summary>
        private float OnBasePercantageNumerator
        {
            get
            {
                return this.Hits + 
                       this.BasesOnBalls + 
                       this.HitByPitch;
            }
        }

        /// <summary>
        /// Adds sacrifice flies to the chances but leaves out sacrifice bunts. Intentional walks
        /// are not added on top of BasesOnBalls. Example: 500 at-bats + 60 + 5 + 5 sacrifice flies
        /// = 570.
        /// </summary>
        private float OnBasePercantageDenomator
        {
            get
            {
                return this.AtBats + 
                       this.BasesOnBalls + 
                       this.HitByPitch + 
                       this.SacrificeFlies;
            }
        }

        /// <summary>
        /// Any positive denominator counts as valid, even when AtBats alone is zero, such as a
        /// record made up only of walks.
        /// </summary>
        public bool IsOnBasePercentageValid
        {
            get
            {
                return this.OnBasePercantageDenomator > 0;
            }
        }

        /// <summary>
        /// Example from the numbers above: 215 / 570 is about 0.377. An invalid record yields 0
        /// rather than a division by zero.
        /// </summary>
        public float OnBasePercentage
        {
            get
            {
                return this.IsOnBasePercentageValid ?
                    this.OnBasePercantageNumerator / this.OnBasePercantageDenomator : 
                    0;
            }
        }

        public string FormattedOnBasePercentage
        {
            get
            {
                return Baseball.FormatPercentage(this.OnBasePercentage,
                                                 this.IsOnBasePercentageValid);
            }
        }

        public bool IsSluggingPercentageValid
        {
            get
            {
                return this.AtBats > 0;
            }
        }
        
        /// <summary>
        /// Example: 250 total bases over 500 at-bats gives 0.5. The float casts keep the division
        /// from truncating to an integer.
        /// </summary>
        public float SluggingPercentage
        {
            get
            {
                return this.IsSluggingPercentageValid ?
                    (float)this.TotalBases / (float)this.AtBats : 
                    0;
            }
        }

        public string FormattedSluggingPercentage
        {
            get
            {
                return Baseball.FormatPercentage(this.SluggingPercentage,
                                                 this.IsSluggingPercentageValid);
            }
        }

        /// <summary>
        /// Requires both parts to be valid, because OnBasePlusSlugging silently counts an invalid
        /// part as 0.
        /// </summary>
        public bool IsOnBasePlusSluggingValid
        {
            get
            {
                return this.IsOnBasePercentageValid &&
                       this.IsSluggingPercentageValid;
            }
        }

        public string FormattedOnBasePlusSlugging
        {
            get
            {
                return Baseball.FormatPercentage(this.OnBasePlusSlugging,
                                                 this.IsOnBasePlusSluggingValid);
            }
        }

        /// <summary>
        /// A plain sum of the two rates, for example 0.377 + 0.5 = 0.877. When either part is
        /// invalid, the sum still returns the other part, so callers need IsOnBasePlusSluggingValid
        /// to tell a partial figure from a real one.
        /// </summary>
        public float OnBasePlusSlugging
        {
            get
            {
                return this.OnBasePercentage + this.SluggingPercentage;
            }
        }

        public string FormattedWeightedOnBaseAverage
        {
            get
            {
                return Baseball.FormatPercentage(this.WeightedOnBaseAverage,
                                                 this.IsWeightedOnBaseAverageValid);
            }
        }

        /// <summary>
        /// The weighted sum is computed in double and narrowed to float once at the end. Example:
        /// 0.7*(60+5) + 0.9*95 + 1.25*30 + 1.6*5 + 2.0*20 = 45.5 + 85.5 + 37.5 + 8 + 40 = 216.5.
        /// Intentional walks are not subtracted and ReachedOnError is not used.
        /// </summary>
        private float WeightedOnBaseAverageNumerator
        {
            get
            {
                return (float)(0.7 * (this.BasesOnBalls + this.HitByPitch) +
                               0.9 * this.Singles +
                               1.25 * this.Doubles + 
                               1.6 * this.Triples +
                               2.0 * this.HomeRuns);
            }
        }

        /// <summary>
        /// Reads PlateAppearances as stored rather than rebuilding it from at-bats, walks and other
        /// counts, so the result depends on the source's own total.
        /// </summary>
        private float WeightedOnBaseAverageDenominator
        {
            get
            {
                return this.PlateAppearances;
            }
        }

        public bool IsWeightedOnBaseAverageValid
        {
            get
            {
                return this.WeightedOnBaseAverageDenominator > 0;
            }
        }

        /// <summary>
        /// Example: 216.5 over 600 plate appearances is about 0.361. A record with no plate
        /// appearances yields 0.
        /// </summary>
        public float WeightedOnBaseAverage
        {
            get
            {
                return this.IsWeightedOnBaseAverageValid ?
                    this.WeightedOnBaseAverageNumerator / 
                    this.WeightedOnBaseAverageDenominator : 
                    0;
            }
        }

        public string FormattedBattingAverageOnBallsInPlay
        {
            get
            {
                return Baseball.FormatPercentage(this.BattingAverageOnBallsInPlay,
                                                 this.IsBattingAverageOnBallsInPlayValid);
            }
        }
        
        /// <summary>
        /// Removes home runs because they are not balls in play. Example: 150 - 20 = 130.
        /// </summary>
        private float BattingAverageOnBallsInPlayNumerator
        {
            get
            {
                return this.Hits - 
                       this.HomeRuns;
            }
        }

        /// <summary>
        /// Removes strikeouts and home runs from at-bats and adds sacrifice flies. Example: 500 -
        /// 100 - 20 + 5 = 385. With many strikeouts and homers in few at-bats, this can reach zero
        /// or go below it.
        /// </summary>
        private float BattingAverageOnBallsInPlayDenominator
        {
            get
            {
                return this.AtBats - 
                       this.Strikeouts -
                       this.HomeRuns +
                       this.SacrificeFlies;
            }
        }

        /// <summary>
        /// The strict greater-than test also treats a negative denominator as invalid, so the rate
        /// falls back to 0 instead of going negative.
        /// </summary>
        public bool IsBattingAverageOnBallsInPlayValid
        {
            get
            {
                return this.BattingAverageOnBallsInPlayDenominator > 0;
            }
        }

        /// <summary>
        /// Example: 130 / 385 is about 0.338. Both private parts are float, so the division does
        /// not truncate.
        /// </summary>
        public float BattingAverageOnBallsInPlay
        {
            get
            {
                return this.IsBattingAverageOnBallsInPlayValid ?
                    this.BattingAverageOnBallsInPlayNumerator /
                    this.BattingAverageOnBallsInPlayDenominator : 
                    0;
            }
        }

        /// <summary>
        /// Every count starts at zero, which is why Sum can use a new instance as its starting
        /// total.
        /// </summary>
        public BattingStats()
        {
        }

        /// <summary>
        /// Copies all nineteen stored counts. Derived rates need no copying because they are
        /// recomputed on each read. The assertion only runs in debug builds; elsewhere a null
        /// source throws NullReferenceException at the first read.
        /// </summary>
        public BattingStats(BattingStats source)
        {
            System.Diagnostics.Debug.Assert(null != source);
            this.Games = source.Games;
            this.AtBats = source.AtBats;
            this.PlateAppearances = source.PlateAppearances;
            this.RunsScored = source.RunsScored;
            this.Hits = source.Hits;
            this.Doubles = source.Doubles;
            this.Triples = source.Triples;
            this.HomeRuns = source.HomeRuns;
            this.RunsBattedIn = source.RunsBattedIn;
            this.Strikeouts = source.Strikeouts;
            this.BasesOnBalls = source.BasesOnBalls;
            this.IntentionalBasesOnBalls = source.IntentionalBasesOnBalls;
            this.HitByPitch = source.HitByPitch;
            this.SacrificeFlies = source.SacrificeFlies;
            this.SacrificeBunts = source.SacrificeBunts;
            this.GroundedIntoDoublePlays = source.GroundedIntoDoublePlays;
            this.StolenBases = source.StolenBases;
            this.CaughtStealing = source.CaughtStealing;
            this.ReachedOnError = source.ReachedOnError;
        }

        /// <summary>
        /// Builds a new record from the field-by-field sums of all nineteen counts and leaves both
        /// operands unchanged. Rates of the result are recomputed from the summed counts, not
        /// averaged. For example, 150/500 plus 30/100 gives 180/600 = 0.3.
        /// </summary>
        public static BattingStats operator+(BattingStats stats1, 
                                             BattingStats stats2)
        {
            System.Diagnostics.Debug.Assert(null != stats1);
            System.Diagnostics.Debug.Assert(null != stats2);
            return new BattingStats
            { 
                Games = stats1.Games + stats2.Games,
                AtBats = stats1.AtBats + stats2.AtBats,
                PlateAppearances = stats1.PlateAppearances + stats2.PlateAppearances,
                RunsScored = stats1.RunsScored + stats2.RunsScored,
                Hits = stats1.Hits + stats2.Hits,
                Doubles = stats1.Doubles + stats2.Doubles,
                Triples = stats1.Triples + stats2.Triples,
                HomeRuns = stats1.HomeRuns + stats2.HomeRuns,
                RunsBattedIn = stats1.RunsBattedIn + stats2.RunsBattedIn,
                Strikeouts = stats1.Strikeouts + stats2.Strikeouts,
                BasesOnBalls = stats1.BasesOnBalls + stats2.BasesOnBalls,
                IntentionalBasesOnBalls = stats1.IntentionalBasesOnBalls + stats2.IntentionalBasesOnBalls,
                HitByPitch = stats1.HitByPitch + stats2.HitByPitch,
                SacrificeFlies = stats1.SacrificeFlies + stats2.SacrificeFlies,
                SacrificeBunts = stats1.SacrificeBunts + stats2.SacrificeBunts,
                GroundedIntoDoublePlays = stats1.GroundedIntoDoublePlays + stats2.GroundedIntoDoublePlays,
                StolenBases = stats1.StolenBases + stats2.StolenBases,
                CaughtStealing = stats1.CaughtStealing + stats2.CaughtStealing,
                ReachedOnError = stats1.ReachedOnError + stats2.ReachedOnError
            };
        }

        /// <summary>
        /// Folds the sequence with the + operator, starting from an all-zero record. An empty
        /// sequence returns that zero record, and each step allocates a fresh object, so the inputs
        /// are never modified.
        /// </summary>
        public static BattingStats Sum(IEnumerable<BattingStats> stats)
        {
            System.Diagnostics.Debug.Assert(null != stats);
            var sum = new BattingStats();
            foreach (var stat in stats)
            {
                sum += stat;
            }

            return sum;
        }

        /// <summary>
        /// Reads one row in a fixed column order. Indexes 0 to 12 are games, plate appearances,
        /// at-bats, runs, hits, doubles, triples, home runs, RBI, stolen bases, caught stealing,
        /// walks and strikeouts. Six columns follow that are skipped. Then come
        /// grounded-into-double-plays, hit-by-pitch, sacrifice bunts, sacrifice flies and
        /// intentional walks at indexes 19 to 23. ReachedOnError is not in this layout and stays 0.
        /// </summary>
        public static BattingStats FromStringList(IList<string> properties)
        {
            System.Diagnostics.Debug.Assert(null != properties);
            System.Diagnostics.Debug.Assert(properties.Count >= 26);
            // Null or empty cells become "0" before conversion. The result is a new list, so the
            // caller's list is left as it was.
            properties = properties.Select(
                                    p => string.IsNullOrEmpty(p) ? "0" : p
                                 ).ToList();
            int count = 0;
            int gamesPlayed = Utils.Convert<int>(properties[count++]);
            int plateAppearances = Utils.Convert<int>(properties[count++]);
            int atBats = Utils.Convert<int>(properties[count++]);
            int runsScored = Utils.Convert<int>(properties[count++]);
            int hits = Utils.Convert<int>(properties[count++]);
            int doubles = Utils.Convert<int>(properties[count++]);
            int triples = Utils.Convert<int>(properties[count++]);
            int homeRuns = Utils.Convert<int>(properties[count++]);
            int runsBattedIn = Utils.Convert<int>(properties[count++]);
            int stolenBases = Utils.Convert<int>(properties[count++]);
            int caughtStealing = Utils.Convert<int>(properties[count++]);
            int basesOnBalls = Utils.Convert<int>(properties[count++]);
            int strikeouts = Utils.Convert<int>(properties[count++]);
            // Indexes 13 to 18 hold values the properties recompute from counts, so they are
            // passed over. Only the order of count++ steps matters here.
            count++; // average
            count++; // onBase
            count++; // slugging
            count++; // onBasePlusSlugging
            count++; // grossProductionAverage
            // This bare step passes over index 18, the sixth skipped column, so that
            // grounded-into-double-plays is read from index 19.
            count++;
            // From here the reads take indexes 19 through 23. Removing or adding a count++ above
            // shifts every field below into the wrong column.
            int groundedIntoDoublePlays = Utils.Convert<int>(properties[count++]);
            int hitByPitch = Utils.Convert<int>(properties[count++]);
            int sacrificeBunts = Utils.Convert<int>(properties[count++]);
            int sacrificeFlies = Utils.Convert<int>(properties[count++]);
            int intentionalBasesOnBalls = Utils.Convert<int>(properties[count++]);
            return new BattingStats
            {
                Games = gamesPlayed,
                PlateAppearances = plateAppearances,
                AtBats = atBats,
                RunsScored = runsScored,
                Hits = hits,
                Doubles = doubles,
                Triples = triples,
                HomeRuns = homeRuns,
                RunsBattedIn = runsBattedIn,
                StolenBases = stolenBases,
                CaughtStealing = caughtStealing,
                BasesOnBalls = basesOnBalls,
                Strikeouts = strikeouts,
                GroundedIntoDoublePlays = groundedIntoDoublePlays,
                HitByPitch = hitByPitch,
                SacrificeBunts = sacrificeBunts,
                SacrificeFlies = sacrificeFlies,
                IntentionalBasesOnBalls = intentionalBasesOnBalls
            };
        }

        /// <summary>
        /// The same idea as FromStringList, but this layout has no RBI column, so stolen bases
        /// through strikeouts sit at indexes 8 to 11. Indexes 12 to 17 are skipped,
        /// grounded-into-double-plays through intentional walks are at 18 to 22, and ReachedOnError
        /// is at 23. RunsBattedIn stays 0.
        /// </summary>
        public static BattingStats FromStringListForOpponentBattingStats(
            IList<string> properties)
        {
            System.Diagnostics.Debug.Assert(null != properties);
            System.Diagnostics.Debug.Assert(properties.Count >= 24);
            properties = properties.Select(
                                    p => string.IsNullOrEmpty(p) ? "0" : p
                                 ).ToList();
            int count = 0;
            int gamesPlayed = Utils.Convert<int>(properties[count++]);
            int plateAppearances = Utils.Convert<int>(properties[count++]);
            int atBats = Utils.Convert<int>(properties[count++]);
            int runsScored = Utils.Convert<int>(properties[count++]);
            int hits = Utils.Convert<int>(properties[count++]);
            int doubles = Utils.Convert<int>(properties[count++]);
            int triples = Utils.Convert<int>(properties[count++]);
            int homeRuns = Utils.Convert<int>(properties[count++]);
            int stolenBases = Utils.Convert<int>(properties[count++]);
            int caughtStealing = Utils.Convert<int>(properties[count++]);
            int basesOnBalls = Utils.Convert<int>(properties[count++]);
            int strikeouts = Utils.Convert<int>(properties[count++]);
            count++; // average
            count++; // onBase
            count++; // slugging
            count++; // onBasePlusSlugging
            count++; // grossProductionAverage
            count++;
            int groundedIntoDoublePlays = Utils.Convert<int>(properties[count++]);
            int hitByPitch = Utils.Convert<int>(properties[count++]);
            int sacrificeBunts = Utils.Convert<int>(properties[count++]);
            int sacrificeFlies = Utils.Convert<int>(properties[count++]);
            int intentionalBasesOnBalls = Utils.Convert<int>(properties[count++]);
            // ReachedOnError is the last column read, at index 23, which is why at least 24 cells
            // are required.
            int reachedOnError = Utils.Convert<int>(properties[count++]);
            return new BattingStats
            {
                Games = gamesPlayed,
                PlateAppearances = plateAppearances,
                AtBats = atBats,
                RunsScored = runsScored,
                Hits = hits,
                Doubles = doubles,
                Triples = triples,
                HomeRuns = homeRuns,
                StolenBases = stolenBases,
                CaughtStealing = caughtStealing,
                BasesOnBalls = basesOnBalls,
                Strikeouts = strikeouts,
                GroundedIntoDoublePlays = groundedIntoDoublePlays,
                HitByPitch = hitByPitch,
                SacrificeBunts = sacrificeBunts,
                SacrificeFlies = sacrificeFlies,
                IntentionalBasesOnBalls = intentionalBasesOnBalls,
                ReachedOnError = reachedOnError
            };
        }

        /// <summary>
        /// Shows only the formatted batting average, with the same validity flag the Formatted
        /// properties use.
        /// </summary>
        public override string ToString()
        {
            return string.Format("BA={0}", 
                                 Baseball.FormatPercentage(this.BattingAverage, 
                                                           this.IsBattingAverageValid));
        }
    }

    /// <summary>
    /// Adds a season year and a team to a set of batting counts. One instance stands for one row of
    /// a player's year-by-team table.
    /// </summary>
    [Serializable]
    public class YearTeamBattingStats : BattingStats
    {
        /// <summary>
        /// MLB.Team is an enum, as the Enum.IsDefined checks below require. MLB.InvalidTeam marks a
        /// team code that could not be resolved.
        /// </summary>
        public MLB.Team Team { get; set; }

        public int Year { get; set; }

        public YearTeamBattingStats() : base()
        {
        }

        /// <summary>
        /// The counts are copied through the base copy constructor. Year and team are then set from
        /// the arguments, not from source.
        /// </summary>
        public YearTeamBattingStats(int year, 
                                    MLB.Team team,
                                    BattingStats source) 
            : base(source)
        {
            this.Year = year;
            this.Team = team;
        }

        /// <summary>
        /// The base constructor runs before this body, so the counts are copied, and the base
        /// assertion checked, before this constructor's own check.
        /// </summary>
        public YearTeamBattingStats(YearTeamBattingStats source) 
            : base(source as BattingStats)
        {
            System.Diagnostics.Debug.Assert(null != source);
            this.Team = source.Team;
            this.Year = source.Year;
        }
        
        /// <summary>
        /// Parses one batting table row. Team text is in cells[1], and games start at cells[3].
        /// Requiring 29 cells leaves 26 after the skip, which is what FromStringList asserts.
        /// </summary>
        public static YearTeamBattingStats FromBaseballReferencePlayerPage(
            int year,
            IList<string> cells)
        {
            System.Diagnostics.Debug.Assert(null != cells);
            System.Diagnostics.Debug.Assert(cells.Count >= 29);
            MLB.Team team = MLB.InvalidTeam;
            string teamName = cells[1];
            // The site's own code table is tried first. Otherwise MLB.GetTeamCode resolves the
            // name with the year as context. An unresolved team is kept here, not rejected.
            if (BaseballReference.BrTeamToMlbTeam.ContainsKey(teamName))
            {
                team = BaseballReference.BrTeamToMlbTeam[teamName];
            }
            else
            {
                team = MLB.GetTeamCode(teamName,
                                       year);
            }            
            // Skipping three cells leaves games at index 0. The team has already been read from
            // cells[1], by the site's code or else by year.
            BattingStats batting = BattingStats.FromStringList(
                cells.Skip(3).ToList()
                );
            return new YearTeamBattingStats(year, 
                                            team, 
                                            batting);
        }

        /// <summary>
        /// Returns null when the section heading, its table body or the end of that body is
        /// missing. A found table with no usable rows gives an empty list instead.
        /// </summary>
        public static List<YearTeamBattingStats> FromBaseballReferencePlayerPage(
            string html)
        {
            System.Diagnostics.Debug.Assert(null != html);
            int index = html.IndexOf("<h2>Standard Batting</h2>");
            if (index < 0)
            {
                return null;
            }

            // The search for the body starts at the heading, so a table earlier on the page is not
            // picked up.
            index = html.IndexOf("<tbody>",
                                 index);
            if (index < 0)
            {
                return null;
            }

            int endIndex = html.IndexOf("</tbody>",
                                        index);
            if (endIndex < 0)
            {
                return null;
            }

            var stats = new List<YearTeamBattingStats>();
            // Visits each "<tr " that starts before endIndex. GetTextBetween's out argument
            // overwrites index, and the next search starts one past it, so each row is read once.
            for (index = html.IndexOf("<tr ", index + 1);
                 index >= 0 && index < endIndex;
                 index = html.IndexOf("<tr ", index + 1))
            {
                string row = Utils.GetTextBetween(html, 
                                                  index, 
                                                  "<tr ", 
                                                  "</tr>",
                                                  out index);
                // With &nbsp; removed, a cell holding only that entity is empty, and
                // FromStringList later reads it as 0.
                row = row.Replace("&nbsp;", string.Empty);

                // The row filters match anywhere in the row markup, attributes included, and
                // ignore case.
                if (Utils.IgnoreCaseContains(row, "minors"))
                {
                    continue;
                }

                if (Utils.IgnoreCaseContains(row, "spacer"))
                {
                    continue;
                }

                // The cell count is checked before tags are stripped; rows with fewer than 29
                // cells are dropped.
                IList<string> cells = Utils.ParseHtmlTableRow(row);
                if (cells.Count < 29)
                {
                    // Probably header or history of career milestones (that 
                    // table doesn't embed the cells in <tr>, one row is all one
                    // string in single <td />.
                    continue;
                }

                // Strips markup from every cell, so cells[1] holds plain team text for the
                // comparisons below.
                cells = cells.Select(
                                 c => Utils.RepeatRemoveBetween(c, "<", ">")
                             ).ToList();
                // The exact word "Total" is skipped here. The "TOT" check further down ignores
                // case.
                string team = cells[1];
                if ("Total" == team)
                {
                    continue;
                }

                // The year comes from the row's batting_standard id. If there is none, it comes
                // from the first csk attribute, cut at its first dot, so a value such as 2004.5
                // becomes 2004.
                string yearDigits = null;
                if (Utils.IgnoreCaseContains(row, 
                                             "batting_standard."))
                {
                    yearDigits = Utils.GetTextBetween(row,
                                                      "batting_standard.",
                                                      "\"");
                }
                else
                {
                    yearDigits = Utils.GetTextBetween(row,
                                                      " csk=\"",
                                                      "\"");
                    if (yearDigits.Contains("."))
                    {
                        yearDigits = yearDigits.Substring(0, yearDigits.IndexOf("."));
                    }
                }

                // These assertions only run in debug builds; other builds go straight to the
                // conversion.
                System.Diagnostics.Debug.Assert(null != yearDigits);
                System.Diagnostics.Debug.Assert(yearDigits.Length > 0);
                System.Diagnostics.Debug.Assert(yearDigits.All(
                                                    c => char.IsDigit(c)
                                                ));
                // Conversion is given 0 as a second argument. Any result below
                // MLB.NationalLeagueInauguralYear causes the row to be skipped.
                int yearNumber = Utils.Convert<int>(yearDigits, 0);
                if (yearNumber < MLB.NationalLeagueInauguralYear)  // Baseball began in 1876
                {
                    continue;
                }

                // Rows whose team text ends in "-min" are dropped before the length test.
                if (team.EndsWith("-min"))
                {
                    continue; 
                }

                // Alt Min League should only be 3 characters long
                if (team.Length > 3)
                {
                    continue; 
                }

                if (Utils.IgnoreCaseEquals(team, "TOT"))
                {
                    continue;
                }

                // The team is resolved the same way as in the single-row parser. The row is
                // skipped only when the result equals MLB.InvalidTeam and that value is also not a
                // defined member of MLB.Team.
                MLB.Team teamCode = MLB.InvalidTeam;
                if (BaseballReference.BrTeamToMlbTeam.ContainsKey(team))
                {
                    teamCode = BaseballReference.BrTeamToMlbTeam[team];
                }
                else
                {
                    teamCode = MLB.GetTeamCode(team,
                                               yearNumber);
                    if (MLB.InvalidTeam == teamCode &&
                        !Enum.IsDefined(typeof(MLB.Team),
                                        teamCode))
                    {
                        continue;
                    }
                }                
                // The single-row overload reads cells[1] and resolves the team again itself. The
                // code resolved here only decides whether the row is kept.
                YearTeamBattingStats yearBattingStats = FromBaseballReferencePlayerPage(
                    yearNumber,
                    cells);
                if (null != yearBattingStats)
                {
                    stats.Add(yearBattingStats);
                }
            }

            return stats;
        }

        /// <summary>
        /// Needs two pages. The pitching page supplies a link to a second page, which is read
        /// through BaseballReference.FileCache, with refresh passed through. A null result at any
        /// step, from a missing marker or a failed read, returns null.
        /// </summary>
        public static List<YearTeamBattingStats> FromBaseballReferencePlayerPageForOpponentBattingStats(
            string html, 
            bool refresh = false)
        {
            System.Diagnostics.Debug.Assert(null != html);
            int index = html.IndexOf("Standard Pitching</h2>");
            if (index < 0)
            {
                return null;
            }

            // Finds the link block that follows the Standard Pitching heading. This search and the
            // ones below ignore case.
            index = Utils.IgnoreCaseIndexOf(html,
                                            "Pitching Finders & Advanced Stats</p>",
                                            index);
            if (0 > index)
            {
                return null;
            }

            int index2;
            // Takes the first href found after that marker as the address of the second page.
            string url = Utils.GetTextBetween(html,
                                              index,
                                              "<a href=\"",
                                              "\"",
                                              out index2);
            if (null == url ||
                !url.StartsWith("http://",
                                StringComparison.InvariantCultureIgnoreCase))
            {
                url = "http://www.baseball-reference.com" + url;
            }
            html = BaseballReference.FileCache.ReadFile(url,
                                                        refresh);
            if (null == html)
            {
                return null;
            }

            // Locates the batting-against table on the second page, then its body and the end of
            // that body, each searched from the previous match.
            index = Utils.IgnoreCaseIndexOf(html,
                                            "Batting Against -- Pitching");
            if (index < 0)
            {
                return null;
            }

            index = Utils.IgnoreCaseIndexOf(html,
                                            "<tbody>",
                                            index);
            if (index < 0)
            {
                return null;
            }

            int endIndex = Utils.IgnoreCaseIndexOf(html,
                                                   "</tbody>",
                                                   index);
            if (endIndex < 0)
            {
                return null;
            }

            var stats = new List<YearTeamBattingStats>();
            // Row scanning works as in the batting reader: the out argument from GetTextBetween
            // moves index past each row.
            for (index = html.IndexOf("<tr ", index + 1);
                 index >= 0 && index < endIndex;
                 index = html.IndexOf("<tr ", index + 1))
            {
                string row = Utils.GetTextBetween(html,
                                                  index,
                                                  "<tr ",
                                                  "</tr>",
                                                  out index);
                row = row.Replace("&nbsp;", string.Empty);

                if (Utils.IgnoreCaseContains(row, "minors"))
                {
                    continue;
                }

                // The threshold here is 28 because a year cell is inserted at the front further
                // down, bringing a kept row to at least 29.
                IList<string> cells = Utils.ParseHtmlTableRow(row);
                if (cells.Count < 28)
                {
                    // Probably header or history of career milestones (that 
                    // table doesn't embed the cells in <tr>, one row is all one
                    // string in single <td />.
                    continue;
                }

                // The year comes from the row's pitching_batting id. For partial_table rows it
                // comes from the csk attribute, cut at its first dot. Any other row is not a data
                // row and is skipped.
                string idString = "id=\"pitching_batting.";
                string partialTable = "class=\"partial_table\"";
                string yearDigits = string.Empty;
                if (Utils.IgnoreCaseContains(row,
                                             idString))
                {
                    yearDigits = Utils.GetTextBetween(row,
                                                      idString,
                                                      "\"");
                }
                else if (row.Contains(partialTable))
                {
                    yearDigits = Utils.GetTextBetween(row,
                                                      "csk=\"",
                                                      "\"");
                    if (yearDigits.Contains("."))
                    {
                        yearDigits = yearDigits.Substring(0, yearDigits.IndexOf("."));
                    }
                }
                else
                {
                    // This isn't a data row.
                    continue;
                }
                // Inserting the year shifts every cell by one. The team read from cells[2] below
                // and in the single-row overload is therefore the page's second cell.
                cells.Insert(0, yearDigits);
                if (cells.Count < 29)
                {
                    // Probably header or history of career milestones (that 
                    // table doesn't embed the cells in <tr>, one row is all one
                    // string in single <td />.
                    continue;
                }

                // Markup is stripped only after the year is inserted, so the year string passes
                // through the same cleanup.
                cells = cells.Select(
                                 c => Utils.RepeatRemoveBetween(c, 
                                                                "<", 
                                                                ">")
                             ).ToList();
                // A blank year is skipped before conversion. A nonblank value still has to pass
                // the inaugural-year test.
                if (string.IsNullOrEmpty(cells[0]))  // Year is Blank
                {
                    continue;
                }

                int year = Utils.Convert<int>(cells[0], 0);
                if (year < MLB.NationalLeagueInauguralYear)  // Baseball began in 1876
                {
                    continue;
                }

                // "TOT" is compared with exact case here, while the batting reader ignores case
                // for the same code.
                string teamName = cells[2];
                if (teamName == "TOT")
                {
                    continue;
                }

                if (teamName.EndsWith("-min"))
                {
                    continue;
                }

                // Alt Min League should only be 3 characters long
                if (teamName.Length > 3)
                {
                    continue;
                }

                // Team resolution and rejection work as in the batting reader: a row is skipped
                // only when GetTeamCode returns MLB.InvalidTeam and that value is not a defined
                // member of MLB.Team.
                MLB.Team teamCode = MLB.InvalidTeam;
                if (BaseballReference.BrTeamToMlbTeam.ContainsKey(teamName))
                {
                    teamCode = BaseballReference.BrTeamToMlbTeam[teamName];
                }
                else
                {
                    teamCode = MLB.GetTeamCode(teamName,
                                               year);
                    if (MLB.InvalidTeam == teamCode &&
                        !Enum.IsDefined(typeof(MLB.Team),
                                        teamCode))
                    {
                        continue;
                    }
                }
                YearTeamBattingStats yearBattingStats = FromBaseballReferencePlayerPageForOpponentBattingStats(
                    cells);
                if (null != yearBattingStats)
                {
                    stats.Add(yearBattingStats);
                }
            }
            return stats;
        }

        /// <summary>
        /// Reads the year from cells[0] and the team from cells[2]. It then removes the first five
        /// cells from the caller's list in place, which leaves at least 24 cells starting at games.
        /// That is the count FromStringListForOpponentBattingStats asserts.
        /// </summary>
        public static YearTeamBattingStats FromBaseballReferencePlayerPageForOpponentBattingStats(
            IList<string> cells)
        {
            System.Diagnostics.Debug.Assert(null != cells);
            System.Diagnostics.Debug.Assert(cells.Count >= 29);
            int year = Utils.Convert<int>(cells[0], 0);
            MLB.Team team = MLB.InvalidTeam;
            string teamName = cells[2];
            if (BaseballReference.BrTeamToMlbTeam.ContainsKey(teamName))
            {
                team = BaseballReference.BrTeamToMlbTeam[teamName];
            }
            else
            {
                // As in the batting row parser, an unresolved team is kept as MLB.InvalidTeam
                // rather than rejected.
                team = MLB.GetTeamCode(cells[2],
                                       year);
            }
            // The removal happens after the year and team are read, because it shifts the cells
            // they came from.
            for (int index = 0; index < 5; ++index)
            {
                cells.RemoveAt(0);
            }
            BattingStats batting = BattingStats.FromStringListForOpponentBattingStats(
                cells);
            return new YearTeamBattingStats(year,
                                            team,
                                            batting);
        }

        /// <summary>
        /// Prints the year, the team enum name, and then the base text with the formatted batting
        /// average.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1} {2}", 
                                 this.Year, 
                                 this.Team,
                                 base.ToString());
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Every stored value here is an int or an enum, so
        /// the copy shares no state with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Returns the same copy as Clone, already cast to YearTeamBattingStats.
        /// </summary>
        public YearTeamBattingStats CloneMe()
        {
            return (YearTeamBattingStats)this.Clone();
        }
    }
}

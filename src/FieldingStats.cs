/*
 * Holds one player's fielding counts at one position and computes the derived rates and display
 * strings from them. FromStringList builds an instance from a header legend and a matching row of
 * text cells, and + and Sum add instances column by column. Derived values such as Chances,
 * FieldingPercentage and InningsPlayed are computed on each read from the stored counts, so
 * changing a count never leaves a cached rate stale. The Formatted properties check Position to
 * show "--" for stats the position does not record. Defining DEBUG here keeps the Debug.Assert
 * checks compiled in whatever the build configuration.
 */
#define DEBUG

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MileTix {
[Serializable]
public class FieldingStats {
    /// <summary>
    /// Position decides which Formatted properties print a number: DesignatedHitter blanks the
    /// general fielding columns, only Catcher shows passed balls, and IsBattery gates stolen bases
    /// and caught stealing.
    /// </summary>
    private Baseball.Position position;
    public Baseball.Position Position { get  { return position; }  set  { position = value; } }
    
    private int gamesPlayed;
    public int GamesPlayed { get  { return gamesPlayed; }  set  { gamesPlayed = value; } }

    private int gamesStarted;
    public int GamesStarted { get  { return gamesStarted; }  set  { gamesStarted = value; } }

    private int completeGames;
    public int CompleteGames { get  { return completeGames; }  set  { completeGames = value; } }
    
    /// <summary>
    /// Innings are stored as whole outs, so partial innings add exactly as integers in + and Sum;
    /// InningsPlayed and FormattedInningsPlayed convert back only for display.
    /// </summary>
    private int outsPlayed;
    public int OutsPlayed { get  { return outsPlayed; }  set  { outsPlayed = value; } }

    private int putouts;
    public int Putouts { get  { return putouts; }  set  { putouts = value; } }

    private int assists;
    public int Assists { get  { return assists; }  set  { assists = value; } }

    private int errors;
    public int Errors { get  { return errors; }  set  { errors = value; } }

    private int doublePlays;
    public int DoublePlays { get  { return doublePlays; }  set  { doublePlays = value; } }

    private int passedBalls;
    public int PassedBalls { get  { return passedBalls; }  set  { passedBalls = value; } }

    private int wildPitches;
    public int WildPitches { get  { return wildPitches; }  set  { wildPitches = value; } }

    private int stolenBases;
    public int StolenBases { get  { return stolenBases; }  set  { stolenBases = value; } }

    private int caughtStealing;
    public int CaughtStealing { get  { return caughtStealing; }  set  { caughtStealing = value; } }

    private int pickoffs;
    public int Pickoffs { get  { return pickoffs; }  set  { pickoffs = value; } }
    
    public string FormattedDoublePlays { get  { return (Position == Baseball.Position.DesignatedHitter) ? "--" : Utils.Format(DoublePlays); } }
    /// <summary>
    /// Plain division of outs, so 17 outs gives 17 / OutsPerHalfInning as a fraction, while
    /// FormattedInningsPlayed goes through FormatInningsFromOuts instead.
    /// </summary>
    public float InningsPlayed { get  { return (float)OutsPlayed / Baseball.OutsPerHalfInning; } }

    public string FormattedInningsPlayed { get  { return (Position == Baseball.Position.DesignatedHitter) ? "--" : Baseball.FormatInningsFromOuts(OutsPlayed); } }
    public string FormattedPutouts { get  { return (Position == Baseball.Position.DesignatedHitter) ? "--" : Utils.Format(Putouts); } }
    public string FormattedAssists { get  { return (Position == Baseball.Position.DesignatedHitter) ? "--" : Utils.Format(Assists); } }
    public string FormattedCompleteGames { get  { return (Position == Baseball.Position.DesignatedHitter) ? "--" : Utils.Format(CompleteGames); } }
    public string FormattedErrors { get  { return (Position == Baseball.Position.DesignatedHitter) ? "--" : Utils.Format(Errors); } }
    
    /// <summary>
    /// Total fielding chances, for example 10 putouts, 5 assists and 1 error give 16.
    /// </summary>
    public int Chances { get  { return Putouts + Assists + Errors; } }
    public bool IsFieldingPercentageValid { get  { return Chances > 0; } }
    /// <summary>
    /// With no chances this returns 0 rather than dividing by zero; 10 putouts, 5 assists and 1
    /// error give 15 / 16 = 0.9375. FormattedFieldingPercentage passes the validity flag along so
    /// that a real 0 can be told apart from no data.
    /// </summary>
    public float FieldingPercentage { get  { return (!IsFieldingPercentageValid) ? 0 : (float)(Putouts + Assists) / Chances; } }

    public string FormattedFieldingPercentage { get  { return (Position == Baseball.Position.DesignatedHitter) ? "--" : Baseball.FormatPercentage(FieldingPercentage, IsFieldingPercentageValid); } }

    public string FormattedPassedBalls { get  { return ((Position == Baseball.Position.Catcher) ? Utils.Format(PassedBalls) : "--"); } }

    public string FormattedStolenBases { get  { return ((Baseball.IsBattery(Position)) ? (Utils.Format(StolenBases)) : "--"); } }
    public string FormattedCaughtStealing { get  { return ((Baseball.IsBattery(Position)) ? (Utils.Format(CaughtStealing)) : "--"); } }
    /// <summary>
    /// Pickoffs use an explicit pitcher-or-catcher test rather than IsBattery, which the two
    /// properties above use.
    /// </summary>
    public string FormattedPickoffs { get  { return ((Position == Baseball.Position.Pitcher || Position == Baseball.Position.Catcher) ? (Utils.Format(Pickoffs)) : "--"); } }
    public bool IsCaughtStealingPercentageValid { get  { return CaughtStealing + StolenBases > 0; } }
    /// <summary>
    /// Unlike FieldingPercentage this is on a 0 to 100 scale: 3 caught stealing and 9 stolen bases
    /// give 300 / 12 = 25. With no attempts it returns 0.
    /// </summary>
    public float CaughtStealingPercentage { get  { return (!IsCaughtStealingPercentageValid) ? 0 : (float)(100 * CaughtStealing) / (CaughtStealing + StolenBases); } }

    public FieldingStats() {}

    /// <summary>
    /// Copies every stored count. A field added to the class must also be added here, in operator +
    /// and in FromStringList, or copies and sums will drop it.
    /// </summary>
    public FieldingStats(FieldingStats source) {
        Debug.Assert(source != null);

        Position = source.Position;
        GamesPlayed = source.GamesPlayed;
        GamesStarted = source.GamesStarted;
        CompleteGames = source.CompleteGames;
        OutsPlayed = source.OutsPlayed;
        Putouts = source.Putouts;
        Assists = source.Assists;
        Errors = source.Errors;
        DoublePlays = source.DoublePlays;
        PassedBalls = source.PassedBalls;
        WildPitches = source.WildPitches;
        StolenBases = source.StolenBases;
        CaughtStealing = source.CaughtStealing;
        Pickoffs = source.Pickoffs;
        }

    /// <summary>
    /// Returns a new object and leaves both operands unchanged. Counts add pairwise. Position comes
    /// from stats1 unless stats1 holds the enum's default value, so adding onto a blank instance
    /// picks up the other side's position.
    /// </summary>
    public static FieldingStats operator +(FieldingStats stats1, FieldingStats stats2) {
        Debug.Assert(stats1 != null);
        Debug.Assert(stats2 != null);

        return new FieldingStats {
            Position = (stats1.Position == default(Baseball.Position)) ? stats2.Position : stats1.Position, 
            GamesPlayed = stats1.GamesPlayed + stats2.GamesPlayed,
            GamesStarted = stats1.GamesStarted + stats2.GamesStarted,
            CompleteGames = stats1.CompleteGames + stats2.CompleteGames,
            OutsPlayed = stats1.OutsPlayed + stats2.OutsPlayed,
            Putouts = stats1.Putouts + stats2.Putouts,
            Assists = stats1.Assists + stats2.Assists,
            Errors = stats1.Errors + stats2.Errors,
            DoublePlays = stats1.DoublePlays + stats2.DoublePlays,
            PassedBalls = stats1.PassedBalls + stats2.PassedBalls,
            WildPitches = stats1.WildPitches + stats2.WildPitches,
            StolenBases = stats1.StolenBases + stats2.StolenBases,
            CaughtStealing = stats1.CaughtStealing + stats2.CaughtStealing,
            Pickoffs = stats1.Pickoffs + stats2.Pickoffs,
        };
    }

    /// <summary>
    /// Starts from a blank instance, so an empty sequence yields all-zero counts with the default
    /// Position. Through the rule in operator +, the sum keeps the first non-default Position it
    /// meets. Each += makes a new object.
    /// </summary>
    public static FieldingStats Sum(IEnumerable<FieldingStats> stats) {
        Debug.Assert(stats != null);

        FieldingStats sum = new FieldingStats();

        foreach (FieldingStats stat in stats) {
            sum += stat;
            }

        return sum;
        }
    
    /// <summary>
    /// Each column is found by its header text in legend, and its value is read from the same index
    /// in properties. A header that is missing gives 0, or InvalidPosition for "Pos". A numeric
    /// cell that is present but not an integer makes Int32.Parse throw.
    /// </summary>
    public static FieldingStats FromStringList(IList<string> legend, IList<string> properties) {
        Debug.Assert(legend != null);
        Debug.Assert(properties != null);

        // Trimming and turning blank cells into "0" lets empty cells parse as zero. Reassigning
        // the parameter builds a new list, so the caller's list is not changed.
        properties = properties.Select(p => p.Trim()).Select(p => (p.Length == 0) ? "0" : p).ToList();
        int pos = legend.IndexOf("Pos");
        Baseball.Position position = (pos < 0) ? Baseball.InvalidPosition : Baseball.ParsePosition(properties[pos]);
        int g = legend.IndexOf("G");
        int gamesPlayed = (g < 0) ? 0 : Int32.Parse(properties[g]);
        int gs = legend.IndexOf("GS");
        int gamesStarted = (gs < 0) ? 0 : Int32.Parse(properties[gs]);
        int cg = legend.IndexOf("CG");
        int completeGames = (cg < 0) ? 0 : Int32.Parse(properties[cg]);
        int inn = legend.IndexOf("Inn");
        int outsPlayed = 0;

        // Innings are split at the dot into whole innings and extra outs, so "5.2" becomes 5 *
        // OutsPerHalfInning + 2 outs.
        if (inn >= 0 && properties[inn].Contains(".")) {
            string[] innings = properties[inn].Split(new char[] {'.'});
            outsPlayed = Baseball.OutsPerHalfInning * Int32.Parse(innings[0]) + Int32.Parse(innings[1]);
            }

        int po = legend.IndexOf("PO");
        int putouts = (po < 0) ? 0 : Int32.Parse(properties[po]);
        int a = legend.IndexOf("A");
        int assists = (a < 0) ? 0 : Int32.Parse(properties[a]);
        int e = legend.IndexOf("E");
        int errors = (e < 0) ? 0 : Int32.Parse(properties[e]);
        int dp = legend.IndexOf("DP");
        int doublePlays = (dp < 0) ? 0 : Int32.Parse(properties[dp]);
        int pb = legend.IndexOf("PB");
        int passedBalls = (pb < 0) ? 0 : Int32.Parse(properties[pb]);
        int wp = legend.IndexOf("WP");
        int wildPitches = (wp < 0) ? 0 : Int32.Parse(properties[wp]);
        int sb = legend.IndexOf("SB");
        int stolenBases = (sb < 0) ? 0 : Int32.Parse(properties[sb]);
        int cs = legend.IndexOf("CS");
        int caughtStealing = (cs < 0) ? 0 : Int32.Parse(properties[cs]);
        // Column index of the pickoff count. It stays -1 for non-battery positions, which gives 0
        // pickoffs. Otherwise the "PkO" header is used, falling back to the column just before
        // "Awards". When both are missing the value is -2, which also gives 0.
        int pointOfDeparture;

        if (!Baseball.IsBattery(position)) {
            pointOfDeparture = -1;
            }
        else {
            pointOfDeparture = legend.IndexOf("PkO");

            if (pointOfDeparture < 0)
                pointOfDeparture = legend.IndexOf("Awards") - 1;

            if (pointOfDeparture >= 0) {
                int isPkO;
        
                // In debug builds this flags a non-numeric pickoff cell before Int32.Parse below
                // would throw on it. The parsed value itself is discarded.
                if (!Int32.TryParse(properties[pointOfDeparture], out isPkO))
                    Debug.Assert(false);
                }
            }

        int pickoffs = (pointOfDeparture < 0) ? 0 : Int32.Parse(properties[pointOfDeparture]);
        
        return new FieldingStats {
            Position = position,
            GamesPlayed = gamesPlayed,
            GamesStarted = gamesStarted,
            CompleteGames = completeGames,
            OutsPlayed = outsPlayed,
            Putouts = putouts,
            Assists = assists,
            Errors = errors,
            DoublePlays = doublePlays,
            PassedBalls = passedBalls,
            WildPitches = wildPitches,
            StolenBases = stolenBases,
            CaughtStealing = caughtStealing,
            Pickoffs = pickoffs,
            };
        }

    /// <summary>
    /// Writes the Position enum name followed by the fielding percentage to three decimals, for
    /// example FP=0.938 for 15 of 16 chances.
    /// </summary>
    public override string ToString() {
        return string.Format("{0} FP={1:F3}", Position, FieldingPercentage);
        }
    }
}

/*
 * Holds pitching counting stats as plain integers and derives rate stats such as ERA, WHIP and
 * per-nine figures from them on each read. Rows of text are turned into stats by FromStringList,
 * which looks each value up by its column heading in a parallel legend list. Instances combine
 * field by field through the + operator, and Sum folds a sequence with it, so season rows can be
 * rolled up into career totals. Innings are stored as whole outs, so every rate is computed from
 * OutsPitched rather than a fractional inning count.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MileTix
{
	/// <summary>
	/// One set of pitching totals, such as one season with one team, with an optional nested set of
	/// totals for the batters faced.
	/// </summary>
	[System.Serializable]
	public class PitchingStats
	{
		#region properties

		public int Wins { get; set; }
		public int Losses { get; set; }
		public int Games { get; set; }
		public int GamesStarted { get; set; }
		public int GamesFinished { get; set; }
		public int CompleteGames { get; set; }
		public int Shutouts { get; set; }
		public int Saves { get; set; }
		public int Holds { get; set; }
		public int BlownSaves { get; set; }
		public int OutsPitched { get; set; }
		public int Hits { get; set; }
		public int Runs { get; set; }
		public int EarnedRuns { get; set; }
		public int HomeRuns { get; set; }
		public int BasesOnBalls { get; set; }
		public int IntentionalBasesOnBalls { get; set; }
		public int Strikeouts { get; set; }
		public int HitBatsmen { get; set; }
		public int Balks { get; set; }
		public int WildPitches { get; set; }
		public int BattersFaced { get; set; }

		public BattingStats OpposingBatterStats { get; set; }

		#endregion // properties

		#region construction

		public PitchingStats()
		{
		}

		/// <summary>
		/// Copies every counter from the source; the asserted non-null source is checked only in
		/// debug builds.
		/// </summary>
		public PitchingStats( PitchingStats source )
		{
			Debug.Assert( source != null );
			Wins = source.Wins;
			Losses = source.Losses;
			Games = source.Games;
			GamesStarted = source.GamesStarted;
			GamesFinished = source.GamesFinished;
			CompleteGames = source.CompleteGames;
			Shutouts = source.Shutouts;
			Saves = source.Saves;
			Holds = source.Holds;
			BlownSaves = source.BlownSaves;
			OutsPitched = source.OutsPitched;
			Hits = source.Hits;
			Runs = source.Runs;
			EarnedRuns = source.EarnedRuns;
			HomeRuns = source.HomeRuns;
			BasesOnBalls = source.BasesOnBalls;
			IntentionalBasesOnBalls = source.IntentionalBasesOnBalls;
			Strikeouts = source.Strikeouts;
			HitBatsmen = source.HitBatsmen;
			Balks = source.Balks;
			WildPitches = source.WildPitches;
			BattersFaced = source.BattersFaced;
			// The opposing batter stats are assigned by reference, so the copy and the source
			// share the same object.
			OpposingBatterStats = source.OpposingBatterStats;
		}

		#endregion // construction

		#region queries

		/// <summary>
		/// Each Is…Valid flag guards the divisor of its matching rate, and the rate reports 0 when
		/// the flag is false.
		/// </summary>
		public bool IsWonLossFractionValid { get { return 0 < Wins + Losses; } }
		/// <summary>
		/// Three wins and one loss give 3 / (3 + 1) = 0.75.
		/// </summary>
		public float WonLossFraction { get { return ( !IsWonLossFractionValid ? 0 : ( (float)Wins / (float)( Wins + Losses ) ) ); } }
		/// <summary>
		/// If OutsPerHalfInning is 3, then 23 outs give about 7.667 innings.
		/// </summary>
		public float InningsPitched { get { return ( (float)OutsPitched / Baseball.OutsPerHalfInning ); } }
		public string FormattedInningsPitched { get { return Baseball.FormatInningsFromOuts( OutsPitched ); } }
		/// <summary>
		/// With no outs pitched, this shows a dashed placeholder built around Baseball.DecimalPoint
		/// instead of a number.
		/// </summary>
		public string FormattedWalksAndHitsPerInningPitched { get { return ( IsWalksAndHitsPerInningPitchedValid ? WalksAndHitsPerInningPitched.ToString( @"0.000" ) : ( @"-" + Baseball.DecimalPoint + @"---" ) ); } }
		public bool IsEarnedRunAverageValid { get { return ( 0 < OutsPitched ); } }
		/// <summary>
		/// Scales earned runs to a regulation game. With 3 outs per inning and 9 innings, 5 earned
		/// runs in 23 outs give 45 / 7.667 ≈ 5.87.
		/// </summary>
		public float EarnedRunAverage { get { return ( !IsEarnedRunAverageValid ? 0 : ( (float)( Baseball.InningsPerRegulationGame * EarnedRuns ) / InningsPitched ) ); } }
		/// <summary>
		/// With no outs pitched, this shows a dashed placeholder instead of 0.00, so a pitcher with
		/// no innings does not look perfect.
		/// </summary>
		public string FormattedEarnedRunAverage { get { return ( IsEarnedRunAverageValid ? EarnedRunAverage.ToString( @"F2" ) : ( @"-" + Baseball.DecimalPoint + @"--" ) ); } }
		public bool IsWalksAndHitsPerInningPitchedValid { get { return ( 0 < OutsPitched ); } }
		/// <summary>
		/// Walks plus hits divided by innings pitched, using the same outs-based innings as the
		/// other rates.
		/// </summary>
		public float WalksAndHitsPerInningPitched { get { return ( !IsWalksAndHitsPerInningPitchedValid ? 0 : ( (float)( BasesOnBalls + Hits ) / InningsPitched ) ); } }
		public bool IsHitsPerNineInningsValid { get { return ( 0 < OutsPitched ); } }
		public float HitsPerNineInnings { get { return ( !IsHitsPerNineInningsValid ? 0 : ( (float)( Baseball.InningsPerRegulationGame * Hits ) / InningsPitched ) ); } }
		public bool IsHomeRunsPerNineInningsValid { get { return ( 0 < OutsPitched ); } }
		public float HomeRunsPerNineInnings { get { return ( !IsHomeRunsPerNineInningsValid ? 0 : ( (float)( Baseball.InningsPerRegulationGame * HomeRuns ) / InningsPitched ) ); } }
		public bool IsBasesOnBallsPerNineInningsValid { get { return ( 0 < OutsPitched ); } }
		public float BasesOnBallsPerNineInnings { get { return ( !IsBasesOnBallsPerNineInningsValid ? 0 : ( (float)( Baseball.InningsPerRegulationGame * BasesOnBalls ) / InningsPitched ) ); } }
		public bool IsStrikeoutsPerNineInningsValid { get { return ( 0 < OutsPitched ); } }
		public float StrikeoutsPerNineInnings { get { return ( !IsStrikeoutsPerNineInningsValid ? 0 : ( (float)( Baseball.InningsPerRegulationGame * Strikeouts ) / InningsPitched ) ); } }
		public bool IsStrikeoutsPerBaseOnBallsValid { get { return ( 0 < BasesOnBalls ); } }
		/// <summary>
		/// Divides by walks rather than innings, so it has its own validity check on BasesOnBalls.
		/// </summary>
		public float StrikeoutsPerBaseOnBalls { get { return ( !IsStrikeoutsPerBaseOnBallsValid ? 0 : ( (float)Strikeouts / (float)BasesOnBalls ) ); } }
		/// <summary>
		/// Only saves and blown saves count as opportunities; holds are not included.
		/// </summary>
		public int SaveOpportunities { get { return ( Saves + BlownSaves ); } }
		public bool IsSaveFractionValid { get { return ( 0 < SaveOpportunities ); } }
		/// <summary>
		/// Thirty saves and five blown saves give 30 / 35 ≈ 0.857.
		/// </summary>
		public float SaveFraction { get { return ( IsSaveFractionValid ? (float)Saves / (float)SaveOpportunities : 0 ); } }

		#endregion // queries

		#region operators

		/// <summary>
		/// Adds two stat sets field by field into a new object and leaves both operands unchanged.
		/// </summary>
		public static PitchingStats operator +( PitchingStats stats1, PitchingStats stats2 )
		{
			Debug.Assert( stats1 != null );
			Debug.Assert( stats2 != null );
			// A missing opposing batter set is treated as an empty one, so the BattingStats
			// addition always gets two objects.
			var opp1 = stats1.OpposingBatterStats ?? new BattingStats();
			var opp2 = stats2.OpposingBatterStats ?? new BattingStats();
			return new PitchingStats
			{
				Wins = ( stats1.Wins + stats2.Wins ),
				Losses = ( stats1.Losses + stats2.Losses ),
				Games = ( stats1.Games + stats2.Games ),
				GamesStarted = ( stats1.GamesStarted + stats2.GamesStarted ),
				GamesFinished = ( stats1.GamesFinished + stats2.GamesFinished ),
				CompleteGames = ( stats1.CompleteGames + stats2.CompleteGames ),
				Shutouts = ( stats1.Shutouts + stats2.Shutouts ),
				Saves = ( stats1.Saves + stats2.Saves ),
				BlownSaves = ( stats1.BlownSaves + stats2.BlownSaves ),
				Holds = ( stats1.Holds + stats2.Holds ),
				OutsPitched = ( stats1.OutsPitched + stats2.OutsPitched ),
				Hits = ( stats1.Hits + stats2.Hits ),
				Runs = ( stats1.Runs + stats2.Runs ),
				EarnedRuns = ( stats1.EarnedRuns + stats2.EarnedRuns ),
				HomeRuns = ( stats1.HomeRuns + stats2.HomeRuns ),
				BasesOnBalls = ( stats1.BasesOnBalls + stats2.BasesOnBalls ),
				IntentionalBasesOnBalls = ( stats1.IntentionalBasesOnBalls + stats2.IntentionalBasesOnBalls ),
				Strikeouts = ( stats1.Strikeouts + stats2.Strikeouts ),
				HitBatsmen = ( stats1.HitBatsmen + stats2.HitBatsmen ),
				Balks = ( stats1.Balks + stats2.Balks ),
				WildPitches = ( stats1.WildPitches + stats2.WildPitches ),
				BattersFaced = ( stats1.BattersFaced + stats2.BattersFaced ),
				OpposingBatterStats = ( opp1 + opp2 ),
			};
		}

		#endregion // operators

		#region static functions

		/// <summary>
		/// Folds the sequence with +. An empty sequence returns all zeros with OpposingBatterStats
		/// still null, while any item at all makes it non-null.
		/// </summary>
		public static PitchingStats Sum( IEnumerable<PitchingStats> stats )
		{
			Debug.Assert( stats != null );
			var total = new PitchingStats();
			foreach ( var item in stats )
			{
				total += item;
			}
			return ( total );
		}

		/// <summary>
		/// Builds stats from one row of cell text, where legend holds the column headings in the
		/// same order as the cells.
		/// </summary>
		public static PitchingStats FromStringList( IList<string> legend, IList<string> properties )
		{
			Debug.Assert( legend != null );
			Debug.Assert( properties != null );
			Debug.Assert( properties.Count >= 26 );

			// Blank cells become "0" so every numeric column parses as zero instead of falling
			// back to the converter's default.
			properties = properties.Select( p => ( string.IsNullOrEmpty( p ) ? @"0" : p ) ).ToList();

			// Each value is found by the position of its heading in the legend, so the order of
			// the columns does not matter.
			var idx = legend.IndexOf( @"W" );
			Debug.Assert( idx >= 0 );
			var wins = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			idx = legend.IndexOf( @"L" );
			Debug.Assert( idx >= 0 );
			var losses = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			idx = legend.IndexOf( @"G" );
			Debug.Assert( idx >= 0 );
			var games = Utils.Convert( properties[ idx ], 0 );

			idx = legend.IndexOf( @"GS" );
			Debug.Assert( idx >= 0 );
			var gamesStarted = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			idx = legend.IndexOf( @"GF" );
			Debug.Assert( idx >= 0 );
			var gamesFinished = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			idx = legend.IndexOf( @"CG" );
			Debug.Assert( idx >= 0 );
			var completeGames = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			idx = legend.IndexOf( @"SHO" );
			Debug.Assert( idx >= 0 );
			var shutouts = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			idx = legend.IndexOf( @"SV" );
			Debug.Assert( idx >= 0 );
			// Saves are read as text first and converted separately.
			var sSaves = ( idx < 0 ? @"0" : properties[ idx ] );
			var saves = Utils.Convert( sSaves, 0 );

			idx = legend.IndexOf( @"IP" );
			Debug.Assert( idx >= 0 );
			// Innings pitched are kept as text here and turned into outs after all other columns
			// are read.
			var sOutsPitched = ( idx < 0 ? @"0" : properties[ idx ] );

			idx = legend.IndexOf( @"H" );
			Debug.Assert( idx >= 0 );
			var hits = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			idx = legend.IndexOf( @"R" );
			Debug.Assert( idx >= 0 );
			var runs = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			idx = legend.IndexOf( @"ER" );
			Debug.Assert( idx >= 0 );
			var earnedRuns = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			idx = legend.IndexOf( @"HR" );
			Debug.Assert( idx >= 0 );
			var homeRuns = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			idx = legend.IndexOf( @"BB" );
			Debug.Assert( idx >= 0 );
			var basesOnBalls = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			idx = legend.IndexOf( @"IBB" );
			Debug.Assert( idx >= 0 );
			var intentionalBasesOnBalls = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			idx = legend.IndexOf( @"SO" );
			Debug.Assert( idx >= 0 );
			var strikeouts = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			idx = legend.IndexOf( @"HBP" );
			Debug.Assert( idx >= 0 );
			var hitBatsmen = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			idx = legend.IndexOf( @"BK" );
			Debug.Assert( idx >= 0 );
			var balks = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			idx = legend.IndexOf( @"WP" );
			Debug.Assert( idx >= 0 );
			var wildPitches = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			idx = legend.IndexOf( @"BF" );
			Debug.Assert( idx >= 0 );
			var battersFaced = ( idx < 0 ? 0 : Utils.Convert( properties[ idx ], 0 ) );

			// Innings arrive as whole innings, a dot, then the extra outs. "7.2" becomes 3 * 7 + 2
			// = 23 outs. Text with no dot has no extra outs.
			Debug.Assert( sOutsPitched.Contains( '.' ) );
			var parts = sOutsPitched.Split( '.' );
			// When the text has no dot, only the whole-inning part counts.
			var outsPitched = Baseball.OutsPerHalfInning * Utils.Convert( parts[ 0 ], 0 ) + ( parts.Length > 1 ? Utils.Convert( parts[ 1 ], 0 ) : 0 );

			// holds and blown saves are not in this list, so keep them at zero.
			var holds = 0;
			var blownSaves = 0;

			// OpposingBatterStats is not set here and stays null; the + operator treats that as
			// empty.
			var dst = new PitchingStats
			{
				Wins = wins,
				Losses = losses,
				Games = games,
				GamesStarted = gamesStarted,
				GamesFinished = gamesFinished,
				CompleteGames = completeGames,
				Shutouts = shutouts,
				Saves = saves,
				Holds = holds,
				BlownSaves = blownSaves,
				OutsPitched = outsPitched,
				Hits = hits,
				Runs = runs,
				EarnedRuns = earnedRuns,
				HomeRuns = homeRuns,
				BasesOnBalls = basesOnBalls,
				IntentionalBasesOnBalls = intentionalBasesOnBalls,
				Strikeouts = strikeouts,
				HitBatsmen = hitBatsmen,
				Balks = balks,
				WildPitches = wildPitches,
				BattersFaced = battersFaced,
			};
			// The caller receives Holds and BlownSaves as zero and must set them itself if it has
			// those figures.
			return ( dst );
		}

		#endregion // static functions

		#region overrides

		/// <summary>
		/// Shows only the earned run average. With no outs pitched this reads 0.00, because
		/// EarnedRunAverage returns 0 in that case.
		/// </summary>
		public override string ToString()
		{
			return ( string.Format( @"ERA={0:F2}", EarnedRunAverage ) );
		}

		#endregion // overrides
	}
}

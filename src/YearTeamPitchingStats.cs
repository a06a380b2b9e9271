using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MileTix
{
	/// <summary>
	/// One season's pitching for one club; a player traded during a year gets one row for each
	/// club.
	/// </summary>
	[System.Serializable]
	public class YearTeamPitchingStats : PitchingStats
	{
		#region properties

		public MLB.Team Team { get; set; }
		public int Year { get; set; }

		#endregion // properties

		#region construction

		public YearTeamPitchingStats()
		{
		}

		public YearTeamPitchingStats( int year, MLB.Team team, PitchingStats source )
			: base( source )
		{
			Year = year;
			Team = team;
		}

		public YearTeamPitchingStats( YearTeamPitchingStats source )
			: base( source )
		{
			Debug.Assert( source != null );
			Team = source.Team;
			Year = source.Year;
		}

		/// parse a single line of Baseball-Reference HTML of player's pitching stats - on the player page
		public static YearTeamPitchingStats FromBaseballReferencePlayerPage( IList<string> legend, IList<string> cells )
		{
			Debug.Assert( legend != null );
			Debug.Assert( cells != null );

			var year = Utils.Convert( cells[ 0 ], 0 );			// .Year
			var team = MLB.InvalidTeam;
			var sTeam = cells[ 2 ];
			// The site's own abbreviations are mapped first; anything else is resolved by year,
			// since the same letters can mean different clubs in different seasons.
			if ( BaseballReference.BrTeamToMlbTeam.ContainsKey( sTeam ) )
			{
				team = BaseballReference.BrTeamToMlbTeam[ sTeam ];
			}
			else
			{
				team = MLB.GetTeamCode( cells[ 2 ], year );
			}
			var chunk = MileTix.PitchingStats.FromStringList( legend, cells );

			var stats = new YearTeamPitchingStats( year, team, chunk );
			return ( stats );
		}

		/// parse a list of YearTeamPitchingStats by one player, from html of the player's page (not gamelogs page),
		///  lifted from Baseball-Reference.com
		public static List<YearTeamPitchingStats> FromBaseballReferencePlayerPage( string html )
		{
			Debug.Assert( html != null );
			const string statsText = @"Standard Pitching</h2>";
			var idx = html.IndexOf( statsText );
			if ( idx < 0 )
			{
				return ( null );
			}

			var legend = BaseballReference.ParseTableHeaders( html, idx, out idx );
			if ( legend == null )
			{
				return ( null );
			}

			const string dataCells = @"<tbody>";
			idx = html.IndexOf( dataCells, idx );
			if ( idx < 0 )
			{
				return ( null );
			}
			const string opponents = @"</tbody>";
			// Rows are read only up to the end of the first table body, so rows from any later
			// table on the page are not picked up.
			var idxOpponentTeamStats = html.IndexOf( opponents, idx );
			if ( idxOpponentTeamStats < 0 )
			{
				return ( null );
			}

			const string tot = @"TOT";
			var seasonList = new List<YearTeamPitchingStats>();
			for ( idx = html.IndexOf( @"<tr ", idx + 1 ); 0 <= idx && idx < idxOpponentTeamStats; idx = html.IndexOf( @"<tr ", idx + 1 ) )
			{
				// grab rows from standard pitching table
				var row = Utils.GetTextBetween( html, idx, @"<tr ", @"</tr>", out idx );
				row = row.Replace( @"&nbsp;", string.Empty );

				if ( Utils.IgnoreCaseContains( row, @"minors" ) ) // filter high school and college stats
					continue;

				var cells = Utils.ParseHtmlTableRow( row ).Select( c => Utils.RepeatRemoveBetween( c, @"<", @">" ) ).ToList();
				if ( string.IsNullOrEmpty( cells[ 0 ] ) )
					continue;

				// The year comes from the sort key, not the shown cell. A key like "1999.2" is cut
				// back to 1999.
				var sYear = Utils.GetTextBetween( row, @"csk=""", @"""" );
				var idx2 = sYear.IndexOf( @"." );
				if ( 0 <= idx2 )
				{
					sYear = sYear.Substring( 0, idx2 );
				}
				var year = Utils.Convert( sYear, 0 );

				// year limit to match team names
				if ( year < MLB.NationalLeagueInauguralYear ) // first MLB ball
					continue;

				var sTeam = cells[ 1 ];

				if ( sTeam == tot ) // skip totals, probably not necessary anymore
					continue;

				if ( sTeam.EndsWith( @"-min" ) ) // minor league - filter some out, too
					continue;

				if ( sTeam.Length > 3 ) // encoded by age instead of year - filter it off
					continue;

				MLB.Team team = MLB.InvalidTeam;
				if ( BaseballReference.BrTeamToMlbTeam.ContainsKey( sTeam ) )
				{
					team = BaseballReference.BrTeamToMlbTeam[ sTeam ];
				}
				else
				{
					team = MLB.GetTeamCode( sTeam, year );
					if ( team == MLB.InvalidTeam && !Enum.IsDefined( typeof( MLB.Team ), team ) )
						continue;		// for teams we don't care about, probably from AAA or something
				}

				// stick Year, Team, and all the other properties into a PitchingStats, which becomes a YearTeamPitchingStat
				cells.Insert( 0, sYear ); // .Year
				var chunk = YearTeamPitchingStats.FromBaseballReferencePlayerPage( legend, cells );
				if ( chunk != null )
				{
					// Holds and blown saves exist only in the pop-up text of the SV cell. Two
					// class orders are tried, and when neither is found the two totals stay at
					// zero.
					const string iz = @"<td class=""right poptip iz"" data-stat=""SV"" data-tip=""";
					// "<td class="poptip right" data-stat="SV" data-tip="<b>Complete Game Shutout Breakdown</b>GS: 27<br>SV: 12">0</td>"
					const string dec = @"""";
					var sIz = Utils.GetTextBetween( row, iz, dec );
					if ( sIz == null )
					{
						const string alternateIz = @"<td class=""right poptip"" data-stat=""SV"" data-tip=""";
						sIz = Utils.GetTextBetween( row, alternateIz, dec );
					}
					Debug.Assert( sIz != null );
					if ( sIz != null )
					{
						// Spaces are removed so that labels match as "Holds:" and "BlownSaves:".
						sIz = Utils.SubstituteForHtmlEntities( sIz ).Replace( " ", string.Empty );
						const string holds = @"<br>Holds:";
						const string bSaves = @"<br>BlownSaves:";
						var sHolds = Utils.GetTextBetween( sIz, holds, @"<br>" );
						Debug.Assert( sHolds != null );
						var sBSaves = Utils.GetTextBetween( sIz, bSaves, @"<br>" );
						Debug.Assert( sBSaves != null );
						chunk.Holds = ( string.IsNullOrWhiteSpace( sHolds ) ? 0 : Utils.Convert( sHolds, 0 ) );
						chunk.BlownSaves = ( string.IsNullOrWhiteSpace( sBSaves ) ? 0 : Utils.Convert( sBSaves, 0 ) );
					}

					seasonList.Add( chunk );
				}
			}

			return ( seasonList );
		}

		#endregion // construction

		#region overrides

		public override string ToString()
		{
			return ( string.Format( @"{0} {1} {2}", Year, Team, base.ToString() ) );
		}

		#endregion // overrides

		#region cloning

		/// <summary>
		/// A shallow copy: OpposingBatterStats is still shared with the original.
		/// </summary>
		public object Clone()
		{
			return ( MemberwiseClone() );
		}

		public YearTeamPitchingStats CloneMe()
		{
			return ( (YearTeamPitchingStats)Clone() );
		}

		#endregion // cloning
	}
}

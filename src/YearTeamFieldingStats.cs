/*
 * Adds a season and team to fielding counts and scrapes a list of them from a player page's HTML.
 * The string overload finds the "Standard Fielding" table, reads its header legend, and walks the
 * rows inside tbody. It skips summary and minor-league rows, reads each row's year and team, puts
 * the year at the front of the cells, and hands the row to the list overload. The list overload
 * resolves the team again and leaves the counts to FieldingStats.FromStringList. DEBUG is defined
 * so that the asserts are active.
 */
#define DEBUG

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MileTix {
[Serializable]
public class YearTeamFieldingStats : FieldingStats {
    MLB.Team team;
    public MLB.Team Team { get  { return team; }  set  { team = value; } }
    
    int year;
    public int Year { get  { return year; }  set  { year = value; } }

    public YearTeamFieldingStats() {
        }

    /// <summary>
    /// The base copy constructor takes every count from source and asserts that source is not null.
    /// </summary>
    public YearTeamFieldingStats(int year, MLB.Team team, FieldingStats source) :
        base(source) {
        Year = year;
        Team = team;
        }

    public YearTeamFieldingStats(YearTeamFieldingStats source) :
        base(source) {
        Debug.Assert(source != null);

        Team = source.Team;
        Year = source.Year;
        }

    /// <summary>
    /// The layout comes from the string overload: the year string was inserted at cells[0], so the
    /// team abbreviation read there from cells[1] now sits at cells[2], and legend is indexed
    /// against this shifted row.
    /// </summary>
    public static YearTeamFieldingStats FromBaseballReferencePlayerPage(IList<string> legend, IList<string> cells) {
        Debug.Assert(legend != null);
        Debug.Assert(cells != null);

        int year = Utils.Convert(cells[0], 0);
        MLB.Team team = MLB.InvalidTeam;
        string abbreviation = cells[2];

        // The Baseball-Reference mapping is tried first; only unknown abbreviations fall back to
        // GetTeamCode, which also takes the year.
        if (BaseballReference.BrTeamToMlbTeam.ContainsKey(abbreviation)) {
            team = BaseballReference.BrTeamToMlbTeam[abbreviation];
            }
        else {
            team = MLB.GetTeamCode(cells[2], year);
            }

        FieldingStats stats = FieldingStats.FromStringList(legend, cells);

        return new YearTeamFieldingStats(year, team, stats);
        }

    public static List<YearTeamFieldingStats> FromBaseballReferencePlayerPage(string html) {
        Debug.Assert(html != null);

        // Every missing marker below returns null, so a page without the table is told apart from
        // a table with no usable rows, which gives an empty list.
        int index = html.IndexOf("Standard Fielding</h2>");

        if (index < 0)
            return null;

        // The out index leaves the search position past the headers, so the tbody search starts
        // from there.
        IList<string> legend = BaseballReference.ParseTableHeaders(html, index, out index);

        if (legend == null)
            return null;

        index = html.IndexOf("<tbody>", index);

        if (index < 0)
            return null;

        int endOfTable = html.IndexOf("</tbody>", index);

        if (endOfTable < 0)
            return null;

        List<YearTeamFieldingStats> stats = new List<YearTeamFieldingStats>();

        // GetTextBetween moves index to the end of the row it read, and the endOfTable bound stops
        // the loop from reading rows of later tables on the page.
        for (index = html.IndexOf("<tr ", index + 1); index >= 0 && index < endOfTable; index = html.IndexOf("<tr ", index + 1)) {
            string row = Utils.GetTextBetween(html, index, "<tr ", "</tr>", out index);

            // Removing non-breaking space entities makes visually empty cells empty strings, which
            // FromStringList then reads as zero.
            row = row.Replace("&nbsp;", string.Empty);
            
            if (Utils.IgnoreCaseContains(row, "minors")) {
                continue;
                }
            
            // The row text starts right after "<tr ", so these prefix tests look at the row's
            // first attribute text.
            if (Utils.IgnoreCaseStartsWith(row, "blank")) {
                continue;
                }
            
            if (Utils.IgnoreCaseStartsWith(row, "sr_share_ignore")) {
                continue;
                }
            
            // Stripping every tag from each cell leaves only its visible text.
            IList<string> cells = Utils.ParseHtmlTableRow(row).Select(c => Utils.RepeatRemoveBetween(c, "<", ">")).ToList();

            if (string.IsNullOrEmpty(cells[0])) {
                continue;
                }

            string abbreviation = cells[1];

            // Combined-season rows and minor-league rows are skipped, and so are abbreviations
            // longer than three characters.
            if (abbreviation == "TOT") {
                continue;
                }
            
            if (abbreviation.EndsWith("-min")) {
                continue;
                }
            
            if (abbreviation.Length > 3) {
                continue;
                }

            // The year comes from the first csk attribute in the row. A value such as "2004.1" is
            // cut at the dot to "2004", and the asserts expect four digits.
            string yearStatString = Utils.GetTextBetween(row, " csk=\"", "\"");

            Debug.Assert(yearStatString != null);

            if (yearStatString.Contains(".")) {
                yearStatString = yearStatString.Substring(0, yearStatString.IndexOf("."));
                }

            Debug.Assert(yearStatString.Length == 4);
            Debug.Assert(yearStatString.All(c => char.IsDigit(c)));

            int year = Utils.Convert(yearStatString, 0);

            if (year < MLB.NationalLeagueInauguralYear) {
                continue;
                }

            MLB.Team team = MLB.InvalidTeam;
        
            if (BaseballReference.BrTeamToMlbTeam.ContainsKey(abbreviation)) {
                team = BaseballReference.BrTeamToMlbTeam[abbreviation];
                }
            else {
                // A row is dropped only when GetTeamCode returns InvalidTeam and that value is not
                // a defined member of the enum.
                if (MLB.InvalidTeam == (team = MLB.GetTeamCode(abbreviation, year))) {
                    if (!Enum.IsDefined(typeof(MLB.Team), team)) {
                        continue;
                        }
                    }
                }

            // After this insert, cells[0] holds the year and cells[2] holds the abbreviation, the
            // positions the list overload reads.
            cells.Insert(0, yearStatString);
            
            YearTeamFieldingStats playerStats = YearTeamFieldingStats.FromBaseballReferencePlayerPage(legend, cells);

            if (playerStats != null)
                stats.Add(playerStats);
            }

        return stats;
        }

    public override string ToString() {
        // The year and team prefix the base text of position and fielding percentage.
        return string.Format("{0} {1} {2}", Year, Team, base.ToString());
        }

    /// <summary>
    /// Copies this object's fields, team and year included, into a new object of the same runtime
    /// type.
    /// </summary>
    public object Clone() {
        return MemberwiseClone();
        }

    public YearTeamFieldingStats CloneMe() {
        return (YearTeamFieldingStats)Clone();
        }
    }
}

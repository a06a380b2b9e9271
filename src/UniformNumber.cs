/*
 * Records which number a player wore for a team over a range of years. Combine merges back-to-back
 * ranges of the same number into single entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MileTix {
[Serializable]
public class UniformNumber {
    MLB.Team team;
    public MLB.Team Team { get  { return team; }  set  { team = value; } }

    int number;
    public int Number { get  { return number; }  set  { number = value; } }

    int fromYear;
    public int FromYear { get  { return fromYear; }  set  { fromYear = value; } }

    int toYear;
    public int ToYear { get  { return toYear; }  set  { toYear = value; } }

    public override string ToString() {
        return string.Format("{0}-{1} {2} #{3}", FromYear, ToYear, Team, Number);
        }
    
    public UniformNumber() {
        }
    
    public UniformNumber(MLB.Team team, int number, int fromYear, int toYear) {
        Team = team;
        Number = number;
        FromYear = fromYear;
        ToYear = toYear;
        }
    
    /// <summary>
    /// MemberwiseClone copies the team, number and both years, so changing the copy does not affect
    /// the original.
    /// </summary>
    public object Clone() {
        return MemberwiseClone();
        }

    public UniformNumber CloneMe() {
        return (UniformNumber)Clone();
        }

    /// <summary>
    /// Keeps only the given team's entries, copies them and sorts them by number, then by FromYear.
    /// Each entry that continues the one before it, with the same number and a FromYear one past
    /// the previous ToYear, extends that entry and is removed. For example, #12 2001-2003 and #12
    /// 2004-2005 become #12 2001-2005, while #12 2007 stays separate. Empty input returns an empty
    /// list.
    /// </summary>
    public static IList<UniformNumber> Combine(IEnumerable<UniformNumber> uniformNumbers, MLB.Team team) {
        List<UniformNumber> teamUniformNumbers = uniformNumbers.Where(u => u.Team == team).Select(u => u.CloneMe()).OrderBy(u => u.Number).ThenBy(u => u.FromYear).ToList();
        UniformNumber lastUniformNumber = teamUniformNumbers.FirstOrDefault();

        for (int i = 1; i < teamUniformNumbers.Count; i++) {
            UniformNumber uniformNumber = teamUniformNumbers[i];

            if (uniformNumber.Number == lastUniformNumber.Number && uniformNumber.FromYear == lastUniformNumber.ToYear + 1) {
                // The list holds copies, so the caller's own UniformNumber objects stay as they were.
                lastUniformNumber.ToYear = uniformNumber.ToYear;
                teamUniformNumbers.RemoveAt(i);
                // Stepping back after RemoveAt keeps the element that slid into slot i from being
                // skipped.
                i--;
                }
            else {
                lastUniformNumber = uniformNumber;
                }
            }

        return teamUniformNumbers;
        }
    }
}

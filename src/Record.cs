/*
 * Represents a win-loss record with ties and runs. Records can be added with +, and they compare
 * by their five counts, ignoring Name. They render as text or as six-cell HTML table rows. The
 * shared Zero record also marks an empty row: ToHtml compares with it by value and prints dashes
 * in every cell. HtmlHeader and LabeledHtmlHeader emit six header cells that match the six data
 * cells of ToHtml.
 */
using System;
using System.Linq;
using System.Text;

namespace MileTix
{
    public class Record
    {
        /// <summary>
        /// Shown in each cell of a row whose counts are all zero.
        /// </summary>
        private const string na = "-";
        public static Record Zero { get { return _zero; } }

        public string Name { get; set; }
        public int Wins { get; set; }
        public int Losses { get; set; }
        public int Ties { get; set; }
        public int RunsScored { get; set; }
        public int RunsAgainst { get; set; }
        /// <summary>
        /// Games counts ties but WinPercentage ignores them: 10-5-1 gives 16 games and 10/15 ≈
        /// .667. With no wins or losses the percentage is 0 instead of a division by zero.
        /// </summary>
        public int Games { get { return Wins + Losses + Ties; } }
        public double WinPercentage { get { return Wins + Losses == 0 ? 0 : (1d * Wins) / (Wins + Losses); } }

        private void Initialize(string name, int wins, int losses, int ties, int runsScored, int runsAgainst)
        {
            Name = name;
            Wins = wins;
            Ties = ties;
            Losses = losses;
            RunsScored = runsScored;
            RunsAgainst = runsAgainst;
        }

        public Record(Record record)
        {
            Initialize(record.Name, record.Wins, record.Losses, record.Ties, record.RunsScored, record.RunsAgainst);
        }

        public Record(string name, int wins, int losses, int ties, int runsScored, int runsAgainst)
        {
            Initialize(name, wins, losses, ties, runsScored, runsAgainst);
        }

        public Record(string name, int wins, int losses)
        {
            Initialize(name, wins, losses, 0, 0, 0);
        }
        /// <summary>
        /// The nameless constructors set Name to String.Empty, not null.
        /// </summary>
        public Record(int wins, int losses, int ties, int runsScored, int runsAgainst)
        {
            Initialize(String.Empty, wins, losses, ties, runsScored, runsAgainst);
        }

        public Record(int wins, int losses)
        {
            Initialize(String.Empty, wins, losses, 0, 0, 0);
        }

        public Record(string name)
        {
            Initialize(name, 0, 0, 0, 0, 0);
        }

        /// <summary>
        /// Leaves Name null and all counts zero; such a record still equals Zero.
        /// </summary>
        public Record()
        {
        }

        /// <summary>
        /// Counts are summed. The name is the left operand's, or the right's when the left one is
        /// null. An empty-string name is not null, so it is kept.
        /// </summary>
        public static Record operator +(Record addend, Record augend)
        {
            return new Record(addend.Name ?? augend.Name,
                addend.Wins + augend.Wins,
                addend.Losses + augend.Losses,
                addend.Ties + augend.Ties,
                addend.RunsScored + augend.RunsScored,
                addend.RunsAgainst + augend.RunsAgainst
                );
        }

        /// <summary>
        /// Hashes the same five counts that Equals compares, leaving out Name, so equal records
        /// hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Wins, Losses, Ties, RunsScored, RunsAgainst);
        }

        public override bool Equals(object obj)
        {
            var other = (Record)obj;
            return obj != null && 
                this.Wins == other.Wins && 
                this.Losses == other.Losses && 
                this.Ties == other.Ties && 
                this.RunsScored == other.RunsScored && 
                this.RunsAgainst == other.RunsAgainst
                ;
        }

        /// <summary>
        /// The object casts make the null checks reference comparisons instead of calling this
        /// operator again.
        /// </summary>
        public static bool operator == (Record one, Record another)
        {
            if ((object)one == null)
            {
                return (object)another == null;
            }
            else
            {
                return one.Equals(another);
            }
        }

        public static bool operator != (Record one, Record another)
        {
            if ((object)one == null)
            {
                return (object)another != null;
            }
            else
            {
                return !one.Equals(another);
            }
        }

        public override string ToString()
        {
            // Prints "East: 10-5" or "10-5-1". The name prefix is left out when the name is empty,
            // and the tie count is left out when it is zero.
            return String.Format("{0}{1}-{2}{3}", 
                String.IsNullOrEmpty(Name) ? String.Empty : Name + ": ",
                Wins,
                Losses,
                Ties != 0 ? String.Concat("-", Ties) : String.Empty
                );
        }

        public string WonLoss()
        {
            return Wins.ToString() + "-" + Losses.ToString();
        }

        private static readonly Record _zero = new Record(0, 0, 0, 0, 0);

        /// <summary>
        /// Appending a null separator adds nothing, because string concatenation treats null as
        /// empty.
        /// </summary>
        public static string HtmlHeader(string separator)
        {
            var sb = new StringBuilder();
            sb.Append("<th align=right>G</th>" + separator ?? String.Empty);
            sb.Append("<th align=right>W</th>" + separator ?? String.Empty);
            sb.Append("<th align=right>L</th>" + separator ?? String.Empty);
            sb.Append("<th align=right>Pct</th>" + separator ?? String.Empty);
            sb.Append("<th align=right>RS</th>" + separator ?? String.Empty);
            sb.Append("<th align=right>RA</th>" + separator ?? String.Empty);
            return sb.ToString();
        }

        public static string HtmlHeader()
        {
            return HtmlHeader(null);
        }
        /// <summary>
        /// The label fills the first of the six columns and the other five are blank, so it lines
        /// up over one ToHtml row.
        /// </summary>
        public static string LabeledHtmlHeader(string label, string separator)
        {
            var sb = new StringBuilder();
            sb.Append("<th align=right>" + label + "</th>" + separator ?? String.Empty);
            sb.Append("<th align=right></th>" + separator ?? String.Empty);
            sb.Append("<th align=right></th>" + separator ?? String.Empty);
            sb.Append("<th align=right></th>" + separator ?? String.Empty);
            sb.Append("<th align=right></th>" + separator ?? String.Empty);
            sb.Append("<th align=right></th>" + separator ?? String.Empty);
            return sb.ToString();
        }

        public static string LabeledHtmlHeader(string label)
        {
            return LabeledHtmlHeader(label, null);
        }

        public string ToHtml(string separator, bool bold)
        {
            var sb = new StringBuilder();
            // this == Record.Zero compares by value, so any record whose counts are all zero shows
            // dashes, whatever its name.
            sb.Append("<td align=right>" + (bold ? "<b>" : String.Empty) + (this == Record.Zero ? na : Games.ToString()) + (bold ? "</b>" : String.Empty) + "</td>" + separator ?? String.Empty);
            sb.Append("<td align=right>" + (bold ? "<b>" : String.Empty) + (this == Record.Zero ? na : Wins.ToString()) + (bold ? "</b>" : String.Empty) + "</td>" + separator ?? String.Empty);
            sb.Append("<td align=right>" + (bold ? "<b>" : String.Empty) + (this == Record.Zero ? na : Losses.ToString()) + (bold ? "</b>" : String.Empty) + "</td>" + separator ?? String.Empty);
            sb.Append("<td align=right>" + (bold ? "<b>" : String.Empty) + (this == Record.Zero ? na : Utils.PctFormat(WinPercentage)) + (bold ? "</b>" : String.Empty) + "</td>" + separator ?? String.Empty);
            sb.Append("<td align=right>" + (bold ? "<b>" : String.Empty) + (this == Record.Zero ? na : RunsScored.ToString()) + (bold ? "</b>" : String.Empty) + "</td>" + separator ?? String.Empty);
            sb.Append("<td align=right>" + (bold ? "<b>" : String.Empty) + (this == Record.Zero ? na : RunsAgainst.ToString()) + (bold ? "</b>" : String.Empty) + "</td>" + separator ?? String.Empty);
            return sb.ToString();
        }

        public string ToHtml(string separator)
        {
            return ToHtml(separator, false);
        }

        public string ToHtml()
        {
            return ToHtml(null);
        }

        /// <summary>
        /// A leader at 10-5 and a trailer at 8-7 give ((10 + 7) - (5 + 8)) / 2 = 2.0. Dividing by
        /// 2.0 keeps half games such as 1.5, and ties are not counted.
        /// </summary>
        public static double GamesBehind(Record leader, Record trailer)
        {
            // From MLB standings: A team's losses, minus the leader's losses, plus the leader's wins, minus the team's wins, divided by two.
            return ((leader.Wins + trailer.Losses) - (leader.Losses + trailer.Wins)) / 2.0;
        }
    }
}

/*
 * Exercises the text, HTML, number, calendar, CSV and property-copying helpers through xUnit
 * facts, each checking exact output strings. Relative paths such as "tdiah/tweets.txt" resolve
 * under the temporary working directory that TestDirectory's module initializer sets before any
 * test runs, so files written here never touch the real caches. The CSV test builds its path from
 * TestDirectory.Root instead, which lands in the same folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace MileTix.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void TweetsWriteGroupedByDayAndReadBack()
        {
            // The 1966 tweet repeats the 1965 tweet's day and text, and the dates are given out of
            // order, so the read-back assertion shows both the ordering and the duplicate
            // handling.
            var tweets = new[]
            {
                new TdiahTweet(new DateTime(1965, 4, 9), "The Astrodome opens.", 0),
                new TdiahTweet(new DateTime(1962, 4, 10), "First game.", 1),
                new TdiahTweet(new DateTime(1962, 4, 9), "Eve of the first game.", 2),
                new TdiahTweet(new DateTime(1966, 4, 9), "The Astrodome opens.", 3),
            };
            // The tdiah folder is not created beforehand, so the true result at the next line
            // expects ToTextFile to cope with a fresh path.
            var path = Path.Combine("tdiah", "tweets.txt");
            Assert.True(TdiahTweet.ToTextFile(tweets, path));
            var read = TdiahTweet.FromTextFile(path).ToList();
            // Only three entries come back: the April 9 ones ordered by year (1962, then 1965)
            // ahead of April 10, and the 1966 tweet with the same text as the 1965 one is absent.
            // Indexes are renumbered 0, 1, 2 in read order.
            Assert.Equal(new[] { "1962-04-09 Eve of the first game.", "1965-04-09 The Astrodome opens.", "1962-04-10 First game." },
                read.Select(t => t.Date.ToString("yyyy-MM-dd") + " " + t.Text));
            Assert.Equal(new[] { 0, 1, 2 }, read.Select(t => t.Index));
            // A missing file gives null rather than an empty sequence.
            Assert.Null(TdiahTweet.FromTextFile(Path.Combine("tdiah", "none.txt")));

            // With the flag false the year is printed plain with a trailing "?" instead of a
            // history link, the first letter is capitalized, and each key name is replaced by its
            // paired link.
            Assert.Equal("<tr valign=top><td align=right><b>Apr&nbsp;9,&nbsp;1959?:</b></td><td align=left>First pitch by <a class=player href=/players/Doe_Johnny.html target=_top>Johnny Doe</a></td></tr>",
                new DatedText(new DateTime(1959, 4, 9), "first pitch by Johnny Doe", false).ToHtml(new[] { new KeyValuePair<string, string>("Johnny Doe", QuaviTor.GetInternalPlayerLink("Doe_Johnny", "Johnny Doe")) }));
            // By default the year links to /history/1965 and "3rd" is spelled out and capitalized
            // as "Third".
            Assert.Equal("<tr valign=top><td align=right><b>Jul&nbsp;4,&nbsp;<a class=player href=/history/1965>1965</a>:</b></td><td align=left>Third win</td></tr>",
                new DatedText(new DateTime(1965, 7, 4), "3rd win").ToHtml());
        }

        [Fact]
        public void TextAndHtmlHelpers()
        {
            // Receives the index just past the closing delimiter: in "a [mid] [two]" the search
            // from 6 finds "[" at 8 and "]" at 12, so end is 13.
            int end;
            Assert.Equal("mid", Utils.GetTextBetween("a [mid] [two]", "[", "]"));
            Assert.Equal("two", Utils.GetTextBetween("a [mid] [two]", 6, "[", "]", out end));
            Assert.Equal(13, end);
            // An unclosed delimiter yields null.
            Assert.Null(Utils.GetTextBetween("a [mid", "[", "]"));
            // The quoted href holds a '>', and a tag ending at the first '>' would leave '">link'
            // behind, so this pins down that the whole anchor tag goes.
            Assert.Equal("bold and link", Utils.StripHtmlTags("<b>bold</b> and <a href=\"<x>\">link</a>"));
            // An unterminated tag at the end is dropped together with its text.
            Assert.Equal("cut ", Utils.StripHtmlTags("cut <b"));
            // The bare span survives, while the span with attributes is removed along with its
            // content "c".
            Assert.Equal("a <span>b</span> d", Utils.StripHtmlTag("a <span>b</span> <span class=x>c</span>d", "span"));
            // Only the opening tag with attributes is removed; its content and closing tag stay.
            Assert.Equal("a b</span>", Utils.StripPartialHtmlTag("a <span class=x>b</span>", "span"));
            Assert.Equal(new[] { "Year", "Tm" }, Utils.ParseHtmlTableHeaderRow("<tr><th data-x=1>Year</th><th><a>Tm</a></th></tr>"));
            // Cells come back verbatim with attributes, and th cells are skipped.
            Assert.Equal(new[] { "<td>1</td>", "<td class=x>2</td>" }, Utils.ParseHtmlTableRow("<tr><th>0</th><td>1</td><td class=x>2</td></tr>"));
            Assert.Equal("Nunez Pena", Utils.RemoveDiacritics("Núñez Peña"));
            Assert.True(Utils.ContainsDiacritics("José"));
            // The index is that of "é", the fourth character.
            Assert.Equal(3, Utils.IndexOfDiacritic("José"));
            // Uppercase "&AMP;" is left alone, so entity matching is case-sensitive.
            Assert.Equal("Quotes \" & <tag> & &AMP;", Utils.SubstituteForHtmlEntities("Quotes &quot; &amp; &lt;tag&gt; &amp; &AMP;"));
            // Decoding is a single pass: "&amp;lt;" becomes "&lt;", not "<".
            Assert.Equal("&lt;b&gt;", Utils.SubstituteForHtmlEntities("&amp;lt;b&amp;gt;"));
            Assert.Equal("", Utils.GetAcronym(" \t "));
            Assert.Equal("x", Utils.RemoveTagsNonInclusive("<pre>x</pre>", "pre"));
            // Nested tags of the same name are all removed, keeping the inner text.
            Assert.Equal("x", Utils.RemoveTagsNonInclusive("<b><b>x</b></b>", "b"));
            // Text before <HTML> is dropped, html and body tags are lowercased, CRLF becomes LF,
            // PRE is removed, and the relative "../P.htm" becomes an absolute retrosheet boxesetc
            // link.
            Assert.Equal("<html>\n<body>a <a href=http://www.retrosheet.org/boxesetc/P.htm>b</a>\n</body>",
                Utils.NormalizeHtml("junk<HTML>\r\n<BODY>a <PRE><A href=../P.htm>b</A></PRE>\r\n</BODY>"));
            Assert.Equal("a b c", Utils.SquishWhitespace("  a \t b\n\nc "));
        }

        [Fact]
        public void NumbersInWords()
        {
            // Groups are separated by commas, with no "and".
            Assert.Equal("one thousand, two hundred thirty-four", Utils.NumberAsWords(1234));
            Assert.Equal("three hundred five", Utils.NumberAsWords(305));
            // An all-zero group (the thousands' "000" of 2050000 is not, but the units group is)
            // adds no words.
            Assert.Equal("two million, fifty thousand", Utils.NumberAsWords(2050000));
            Assert.Equal("negative seventeen", Utils.NumberAsWords(-17));
            Assert.Equal("zero", Utils.NumberAsWords(0));
            Assert.Equal("twenty-first", Utils.NumberAsWordsOrdinal(21));
            Assert.Equal("ninetieth", Utils.NumberAsWordsOrdinal(90));
            Assert.Equal("three hundredth", Utils.NumberAsWordsOrdinal(300));
            // Only the final word becomes ordinal, so 2005 ends in "fifth" after the comma.
            Assert.Equal("two thousand, fifth", Utils.NumberAsWordsOrdinal(2005));
            Assert.Equal("one millionth", Utils.NumberAsWordsOrdinal(1000000));
            Assert.Equal("zeroth", Utils.NumberAsWordsOrdinal(0));
            // 111 and 12 take "th" as teens, 103 takes "rd" from its last digit, and a negative
            // gets a capitalized "Negative " prefix.
            Assert.Equal(new[] { "21st", "111th", "12th", "103rd", "Negative 3rd" }, new[] { 21, 111, 12, 103, -3 }.Select(Utils.NumberOrdinal));
            // 1st and 2nd are spelled out, while 21st stays in digits.
            Assert.Equal("first and second, but 21st", Utils.FixOrdinals("1st and 2nd, but 21st"));
        }

        [Fact]
        public void CalendarAndTableHtml()
        {
            // Feb 29 gets a link and Mondays get a title; 6 sets the colspan of the year header
            // row.
            var html = Utils.GenerateCalendarHtml(2024, d => d.Day == 29 && d.Month == 2 ? "/leap.html" : null, d => d.DayOfWeek == DayOfWeek.Monday ? "Mon" : null, 6);
            Assert.Contains("<tr><td colspan=6 bgcolor=\"#D9D0B3\" align=\"center\">2024</td></tr>", html);
            // 1 January 2024 is a Monday, so it gets the title but no link.
            Assert.Contains("<td title=\"Mon\"><font size=-2>1</font></td>", html);
            Assert.Contains("<td><font size=-2><a href=/leap.html>29</a></font></td>", html);
            // One white month-name header per month.
            Assert.Equal(12, html.Split(new[] { "<font color=white size=2 face=Arial>" }, StringSplitOptions.None).Length - 1);
            // Carriage returns are removed first so the count does not depend on line-ending
            // style.
            Assert.Equal(2, html.Replace("\r", "").Split(new[] { "<tr>\n<td align=center height=8" }, StringSplitOptions.None).Length - 1);
            // Null callbacks are accepted, and a width of 0 still yields a colspan=1 cell.
            Assert.Contains("<td colspan=1 ", Utils.GenerateCalendarHtml(2023, null, null, 0));

            // The final true wraps the text in <b>.
            Assert.Equal("<tr><td align=left>a</td><td align=right><b>1</b></td></tr>",
                Utils.TableRow(new[] { Utils.CreateTableDatum(Utils.Alignment.Left, "a"), Utils.CreateTableDatum(Utils.Alignment.Right, "1", "", true) }));
            // "\n" follows the row tag and each cell, 1 selects the #efefef background, and the id
            // is quoted.
            Assert.Equal("<tr bgcolor=#efefef id=\"r\">\n<th align=center>H</th>\n</tr>\n", Utils.TableRow(new[] { Utils.TableDatumHeader(Utils.Alignment.Center, "H") }, "\n", 1, "r"));
            // A null separator with Color.White adds no bgcolor attribute.
            Assert.Equal("<tr><td>x</td></tr>", Utils.TableRow(new[] { Utils.Tag("td", "x") }, null, Utils.Color.White));
            Assert.Equal("<a href=http://x.example/a>A</a>", Utils.Hyperlink("http://x.example/a", "A"));
            // Carriage returns are stripped so the prefix check works with either line ending.
            Assert.StartsWith("<html>\n<link rel=stylesheet type=text/css href=/ad.css>\n<title>T</title>\n", Utils.HtmlHeader("T").Replace("\r", ""));
        }

        [Fact]
        public void CsvWritesColumnsWithQuotedStrings()
        {
            var path = Path.Combine(TestDirectory.Root, "table.csv");
            // Each list is a column, not a row, and the header names label the columns in order.
            Assert.True(Utils.WriteCsv(path, new List<IList> { new List<string> { "a", null, "c" }, new List<int> { 1, 2 } }, new[] { "Name", "N" }));
            // Strings are quoted and ints are not, a null string is an empty field, and the
            // shorter int column leaves the last row ending in a bare comma.
            Assert.Equal("\"Name\",\"N\"\n\"a\",1\n,2\n\"c\",", File.ReadAllText(path).Replace("\r", ""));
        }

        /// <summary>
        /// The properties differ in setter access so the copy helpers can be checked against
        /// public, private, internal and missing setters.
        /// </summary>
        class Card
        {
            public string Name { get; set; }
            public int Number { get; set; }
            public string Team { get; set; }
            public string Fixed { get; private set; }
            public string ReadOnly { get { return "r"; } }
            /// <summary>
            /// The internal setter is still written by CopyPropertiesTo, as the "n" in the first
            /// assertion shows.
            /// </summary>
            public string Note { get; internal set; }
        }

        class RookieCard : Card
        {
        }

        /// <summary>
        /// Number is long here but int on Card, so a same-named property of another type can be
        /// checked.
        /// </summary>
        class OtherCard
        {
            public string Name { get; set; }
            public long Number { get; set; }
        }

        [Fact]
        public void PropertiesCopyByTheirRules()
        {
            var source = new Card { Name = "A", Number = 5, Team = null, Note = "n" };
            var target = new Card { Name = "B", Number = 1, Team = "HOU" };
            // Team is null on the source and stays "HOU", so null values are not copied over.
            source.CopyPropertiesTo(target);
            Assert.Equal(new object[] { "A", 5, "HOU", "n" }, new object[] { target.Name, target.Number, target.Team, target.Note });

            target = new Card { Name = "B", Team = null };
            // Name stays "B" and null Team is filled. The never-null int Number is still
            // overwritten, from 0 to 7.
            new Card { Name = "A", Number = 7, Team = "SEA" }.CopyPropertiesOverNullProperties(target);
            Assert.Equal(new object[] { "B", 7, "SEA" }, new object[] { target.Name, target.Number, target.Team });

            target = new Card();
            target.CopyPropertiesFrom(source);
            Assert.Equal("A", target.Name);
            // A source of a different type leaves Name at "A".
            new OtherCard { Name = "X" }.CopyPropertiesTo(target);
            Assert.Equal("A", target.Name);
            var rookie = new RookieCard();
            // A derived target accepts the copy from a base-type source.
            rookie.CopyPropertiesFrom(source);
            Assert.Equal("A", rookie.Name);

            var other = new OtherCard();
            // CopyProperties copies Name across types, but the long Number stays 0 rather than
            // taking the int 5.
            source.CopyProperties(other);
            Assert.Equal("A", other.Name);
            Assert.Equal(0, other.Number);
            // Assert.Throws needs the exact type, so a null source throws a plain Exception.
            Assert.Throws<Exception>(() => Utils.CopyProperties(null, other));
        }
    }
}

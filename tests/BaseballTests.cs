/*
 * Checks the Baseball helpers and the stat, uniform-number and record types with small hand-made
 * values. It covers position parsing, codes and classes, and the display of averages, innings and
 * counts. It also covers addition of season stats with the zero guards on rates, season queries on
 * the parsed sample player, merging of uniform-number spans, and record sums, equality and HTML
 * cells. Only the player test reads the sample page, through Pages.Player.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace MileTix.Tests
{
    public class BaseballTests
    {
        [Fact]
        public void PositionsParseNameCodeAndChadwickNumber()
        {
            // Outer and doubled inner spaces are tolerated, and an unknown name yields
            // InvalidPosition rather than an exception.
            Assert.Equal(Baseball.Position.SecondBase, Baseball.ParsePosition(" Second  Baseman "));
            Assert.Equal(Baseball.InvalidPosition, Baseball.ParsePosition("quarterback"));
            Assert.Equal("ss", Baseball.Position.Shortstop.GetPositionCode());
            Assert.Equal("Designated Hitter", Baseball.Position.DesignatedHitter.GetPositionName());
            Assert.Equal(7, Baseball.Position.LeftField.ToChadwickNumber());
            Assert.Equal(Baseball.Position.Catcher, Baseball.ChadwickNumberToPosition(2));
            Assert.Equal(Baseball.InvalidPosition, Baseball.ChadwickNumberToPosition(11));
            Assert.True(Baseball.Position.CenterField.IsSpecificOutfieldPosition());
            // Outfield is the generic outfield entry, not a specific fielding spot, while
            // designated hitter counts as a specific position and pinch hitter does not.
            Assert.False(Baseball.Position.Outfield.IsSpecificDefensivePosition());
            Assert.True(Baseball.Position.DesignatedHitter.IsSpecificPosition());
            Assert.False(Baseball.Position.PinchHitter.IsSpecificPosition());
            Assert.True(Baseball.Position.Pitcher.IsBattery());
            Assert.False(Baseball.Position.FirstBase.IsBattery());
        }

        [Fact]
        public void StatsDisplayDropsLeadingZeroAndCountsThirds()
        {
            // Averages drop the leading zero only below one: 0.3 shows as .300 but 1.0 as 1.000.
            Assert.Equal(".300", 0.3.FormatBattingAverage());
            Assert.Equal("1.000", 1.0.FormatBattingAverage());
            // 10 outs are 3 full innings plus 1 out, written 3.1.
            Assert.Equal("3.1", 10.FormatInningsFromOuts());
            Assert.Equal("-.250", (-0.25).FormatPercentage());
            Assert.Equal(".---", Baseball.FormatPercentage(0.5, false));
            // No runs either way gives 0 rather than a division by zero; with exponent 2, 700
            // scored and 600 allowed give 490000 / (490000 + 360000).
            Assert.Equal(0, Baseball.PythagoreanExpectedWinFraction(0, 0));
            Assert.Equal(490000.0 / 850000.0, Baseball.PythagoreanExpectedWinFraction(700, 600, 2), 9);
            Assert.Equal("1,234", 1234.Format());
            Assert.Equal("1,234.50", 1234.5.Format(2));
            Assert.Equal("12,345", Utils.CommaFormat(12345));
            Assert.Equal(".346", Utils.PctFormat(0.3456));
        }

        [Fact]
        public void StatsAddUpAndRatesGuardAgainstZero()
        {
            // 5 hits in 20 at-bats is .250; singles are 5 hits less 1 double and 1 home run, or 3,
            // and total bases are 3 + 2 + 4 = 9.
            var batting = new BattingStats { AtBats = 10, Hits = 3, Doubles = 1 } + new BattingStats { AtBats = 10, Hits = 2, HomeRuns = 1 };
            Assert.Equal(20, batting.AtBats);
            Assert.Equal(0.25f, batting.BattingAverage);
            Assert.Equal(3, batting.Singles);
            Assert.Equal(9, batting.TotalBases);
            // An empty sum has no at-bats, so its average is flagged invalid.
            Assert.False(Utils.Sum(new List<BattingStats>()).IsBattingAverageValid);

            // 27 + 26 = 53 outs are 17 innings and 2 outs (17.2); one win and one loss give .5;
            // ERA is 3 earned runs times 27 over 53 outs.
            var pitching = Utils.Sum(new[] { new PitchingStats { OutsPitched = 27, EarnedRuns = 2, Wins = 1 }, new PitchingStats { OutsPitched = 26, EarnedRuns = 1, Losses = 1 } });
            Assert.Equal("17.2", pitching.FormattedInningsPitched);
            Assert.Equal(0.5f, pitching.WonLossFraction);
            Assert.Equal(27f * 3 / 53, pitching.EarnedRunAverage, 4);
            Assert.False(new PitchingStats().IsEarnedRunAverageValid);

            // The first operand has no position, so the sum keeps Catcher from the second; chances
            // are 90 + 10 + 2 = 102, 5 caught in 20 steal attempts is 25 percent, and 100 of 102
            // rounds to .980.
            var fielding = new FieldingStats { Putouts = 90, Assists = 10, Errors = 2 } + new FieldingStats { Position = Baseball.Position.Catcher, StolenBases = 15, CaughtStealing = 5 };
            Assert.Equal(Baseball.Position.Catcher, fielding.Position);
            Assert.Equal(102, fielding.Chances);
            Assert.Equal(25f, fielding.CaughtStealingPercentage);
            Assert.Equal(".980", fielding.FormattedFieldingPercentage);
        }

        [Fact]
        public void PlayerQueriesReadTheSeasonsOfEachTeam()
        {
            var player = Pages.Player();
            Assert.Equal(new[] { 2004, 2005 }, player.GetYearsPlayedForTeam(MLB.Team.HOU));
            Assert.True(player.PlayedForTeamInYear(MLB.Team.NYY, 2003));
            Assert.False(player.PlayedForTeamInYear(MLB.Team.NYY, 2004));
            Assert.True(player.PlayedForTeam(MLB.Team.HOU));
            Assert.False(player.PlayedForTeam(MLB.Team.BOS));
            Assert.True(player.PlayedInYear(2005));
            Assert.False(player.PlayedInYear(2006));
            var outs = player.GetOutsPlayedByPosition(MLB.Team.HOU);
            // Houston's outs add the two pitching seasons, 541 and 605, and keep the 9 in left
            // field apart; a player with no stats has PinchHitter as main position.
            Assert.Equal(541 + 605, outs[Baseball.Position.Pitcher]);
            Assert.Equal(9, outs[Baseball.Position.LeftField]);
            Assert.Equal(Baseball.Position.Pitcher, player.GetMainPosition(MLB.Team.HOU));
            Assert.Equal(Baseball.Position.PinchHitter, new Player().GetMainPosition(MLB.Team.HOU));
            Assert.Equal(20 + 30 + 32, player.TotalBattingStats.Games);
            Assert.Equal(22, player.TotalPitchingStats.Wins);
            // Fielding totals span both teams: 1146 pitching outs, 330 in the 2003 New York
            // outfield and 9 in left field.
            Assert.Equal(1146 + 330 + 9, player.TotalFieldingStats.OutsPlayed);
        }

        [Fact]
        public void UniformNumbersCombineBackToBackSeasonsOfOneTeam()
        {
            var numbers = new List<UniformNumber>
            {
                new UniformNumber(MLB.Team.HOU, 12, 2003, 2004),
                new UniformNumber(MLB.Team.HOU, 7, 2001, 2001),
                new UniformNumber(MLB.Team.HOU, 12, 2001, 2002),
                new UniformNumber(MLB.Team.HOU, 12, 2007, 2007),
                new UniformNumber(MLB.Team.BOS, 12, 2005, 2005),
            };
            var combined = UniformNumber.Combine(numbers, MLB.Team.HOU);
            // The Houston #12 spans 2001-2002 and 2003-2004 touch and merge, 2007 stays apart
            // after the gap, #7 keeps its own span and Boston's row is left out.
            Assert.Equal(new[] { "2001-2001 HOU #7", "2001-2004 HOU #12", "2007-2007 HOU #12" }, combined.Select(u => u.ToString()));
            Assert.Empty(UniformNumber.Combine(numbers, MLB.Team.SEA));
            // Combine leaves the input spans as they were.
            Assert.Equal("2001-2002 HOU #12", numbers[2].ToString());
        }

        [Fact]
        public void RecordsAddCompareAndShow()
        {
            // The sum is 60-45-1 with 470 runs for and 410 against, and it keeps the left
            // operand's name.
            var record = new Record("Houston", 50, 40, 0, 400, 350) + new Record(10, 5, 1, 70, 60);
            Assert.Equal("Houston", record.Name);
            Assert.Equal("60-45", record.WonLoss());
            Assert.Equal("Houston: 60-45-1", record.ToString());
            Assert.True(record == new Record(60, 45, 1, 470, 410));
            Assert.True(record != new Record(60, 45));
            // Equality ignores the name, so the second record counts as a duplicate in the set.
            Assert.Single(new HashSet<Record> { record, new Record("Other", 60, 45, 1, 470, 410) });
            // ((60 - 55) + (51 - 45)) / 2 = 5.5 games behind.
            Assert.Equal(5.5, Record.GamesBehind(new Record(60, 45), new Record(55, 51)));
            // Games, 60 + 45 + 1 = 106, come first, bold because of the true flag and followed by
            // the given separator; .571 is 60 wins of 105 decisions, ties left out.
            Assert.Equal("<td align=right><b>106</b></td>|", record.ToHtml("|", true).Substring(0, 32));
            Assert.Contains("<td align=right>.571</td>", record.ToHtml());
            Assert.Equal(string.Concat(Enumerable.Repeat("<td align=right>-</td>", 6)), Record.Zero.ToHtml());
            Assert.Equal("<th align=right>G</th><th align=right>W</th>", Record.HtmlHeader().Substring(0, 44));
            Assert.StartsWith("<th align=right>2024</th>\n<th align=right></th>\n", Record.LabeledHtmlHeader("2024", "\n"));
        }
    }
}

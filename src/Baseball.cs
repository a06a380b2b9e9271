using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace MileTix
{
    public static class Baseball
    {
        // This is the baseball's inaguaral year, i.e. the first year it has stats
        public const int BaseballInauguralYear = 1845;

        // Constants used to calculate batter and pitcher stats
        public const int InningsPerRegulationGame = 9;
        /// <summary>
        /// The innings formatter below uses its own literal 3 rather than this constant.
        /// </summary>
        public const int OutsPerHalfInning = 3;

        /// <summary>
        /// This is -1, outside every defined Position value. It is returned by the parsers when the
        /// input does not match.
        /// </summary>
        public const Baseball.Position InvalidPosition = (Baseball.Position)(-1);

        // The different player positions in baseball
        // Split up into two sections - Specific Defensive Positions and General Player Roles
        // Specific Defensive Positions contain the values Baseball.Position.Pitcher - Baseball.Position.RightField
        // General Player Roles contain the values Baseball.Position.DesignatedHitter - Baseball.Position.PinchRunner
        // These positions are sorted in a way where general positions and specific positions can be filtered out
        // More specifically, if one is curious about the Specific Defensive Positions, one can do the calculations
        // (pos >= Position.Pitcher and pos <= Position.RightField)
        // where pos is the Position in question
        // If one is curious about the General Player Roles, one can do the calculations
        // (pos < Position.Pitcher or pos > Position.RightField)
        // Note that the values Pitcher - DesignatedHitter correspond to the numeric encodings found in the Chadwick project at
        // https://github.com/chadwickbureau/chadwick/blob/master/src/CWEVENT.C
        public enum Position
        {
            /// <summary>
            /// Pitcher must stay 1 and the defensive positions must stay contiguous, because the
            /// Chadwick conversions and the range checks rely on these numeric values.
            /// </summary>
            Pitcher = 1, Catcher, FirstBase, SecondBase, ThirdBase, Shortstop, LeftField, CenterField, RightField,
            DesignatedHitter, Outfield, Infield, PinchHitter, PinchRunner
        }

        // Match baseball position strings to a Position
        // Should return InvalidPosition on bad strings
        public static Position ParsePosition(string positionString)
        {
            Debug.Assert(positionString != null);
            Debug.Assert(positionString.Any());

            Position returnPosition = InvalidPosition;

            // Lowercasing and removing whitespace means only the space-free keys in the table can
            // ever match. "first base" becomes "firstbase", and hyphenated keys match only when
            // written with the hyphen.
            positionString = Utils.RemoveWhitespace(positionString.Trim().ToLower());

            // A string missing from the table leaves InvalidPosition (-1), which release builds
            // return to the caller. The assertion below only fires in debug builds.
            if (StringToPosition.ContainsKey(positionString))
            {
                returnPosition = StringToPosition[positionString];
            }

            Debug.Assert(returnPosition != InvalidPosition);

            return returnPosition;
        }

        // Match a position to is standardized baseball position code (e.g. P for pitcher)
        public static string GetPositionCode(this Position position)
        {
            Debug.Assert(Enum.IsDefined(typeof(Position), position));

            string returnCode = null;

            if (PositionToString.ContainsKey(position))
            {
                returnCode = PositionToString[position];
            }

            Debug.Assert(returnCode != null);

            return returnCode;
        }

        // Get the baseball position's name or null if not valid
        public static string GetPositionName(this Position position)
        {
            Debug.Assert(Enum.IsDefined(typeof(Position), position));

            string returnName = null;

            if (PositionNames.ContainsKey(position))
            {
                returnName = PositionNames[position];
            }

            Debug.Assert(returnName != null);

            return returnName;
        }
        
        // Convert position to a Chadwick number, i.e. the number that corresponds to a position.
        // This mapping  can be found at https://github.com/chadwickbureau/chadwick/blob/master/src/CWEVENT.C
        // A -1 is returned if it doesn't map to a position.
        public static int ToChadwickNumber(this Position position)
        {
            Debug.Assert(Enum.IsDefined(typeof(Position), position));

            int returnNumber = -1;

            // Only Pitcher through DesignatedHitter share numbers with the Chadwick encoding.
            // General roles such as Outfield fall outside this range and give -1.
            if ((int)position >= (int)Position.Pitcher && (int)position <= (int)Position.DesignatedHitter)
            {
                returnNumber = (int)position;
            }

            Debug.Assert(returnNumber != -1);

            return returnNumber;
        }

        // Convert a Chadwick number to its corresponding Baseball.Position
        public static Position ChadwickNumberToPosition(int chadwickNumber)
        {
            Position returnPosition = InvalidPosition;

            // The numbers 1 to 10 cast straight to Position because the enum values start at 1 in
            // this order. Reordering the enum would break this mapping.
            if (chadwickNumber >= (int)Position.Pitcher && chadwickNumber <= (int)Position.DesignatedHitter)
            {
                returnPosition = (Position)chadwickNumber;
            }

            Debug.Assert(returnPosition != InvalidPosition);

            return returnPosition;
        }

        // This is a constant that lets you know what the decimal point
        // is in this instance of the current culture. It's nice to be able to keep track of them
        // to reformat sports stats for sites that need it
        public static readonly string DecimalPoint = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        // If you need to know the format of the batting average outside the program logic,
        // it will always be "F3",
        // e.g. 0.364, 0.030, 0.300, 1.000 
        public static string FormatBattingAverage(this double average)
        {
            Debug.Assert(average >= 0);

            // Only the first character is tested, so an average of 1 or more keeps its digits. For
            // example 1.0 gives 1.000 and 0.3 gives .300. The separator left after stripping
            // follows the current culture.
            string battingAverage = average.ToString("F3"); // "F3" is the batting average format

            // Get rid of the leading zero for baseball averages to conform to
            // common standards
            return battingAverage[0] == '0' ? battingAverage.Substring(1) : battingAverage;
        }

        // Use this if you want to format a number of innings from the number of outs.
        // It formats exactly the same way Major League Baseball does their box scores
        // Fixes weird rounding quirks in host languages and automatically localizes
        // the decimal point separator
        public static string FormatInningsFromOuts(this int outs)
        {
            // Integer division gives whole innings and the remainder gives thirds, so 10 outs
            // shows as 3.1 and 11 outs as 3.2, never 3.33. Negative outs give a negative
            // remainder, such as -1.-1 for -4.
            return $"{outs / OutsPerHalfInning:N0}{DecimalPoint}{outs % OutsPerHalfInning}";
        }
        
        /// <summary>
        /// The ignore-case comparer is redundant after ToLower, but it keeps lookups
        /// case-insensitive if normalization changes. Every key must be unique, or the static
        /// initializer throws and the whole class becomes unusable.
        /// </summary>
        private static readonly Dictionary<string, Position> StringToPosition =
            new Dictionary<string, Position>(StringComparer.InvariantCultureIgnoreCase)
            {
                { "pitcher", Position.Pitcher },
                { "p", Position.Pitcher },

                { "catcher", Position.Catcher },
                { "c", Position.Catcher },

                { "first baseman", Position.FirstBase },
                { "firstbaseman", Position.FirstBase },
                { "first base", Position.FirstBase },
                { "firstbase", Position.FirstBase },
                { "1b", Position.FirstBase },

                { "second baseman", Position.SecondBase },
                { "second-baseman", Position.SecondBase },
                { "secondbaseman", Position.SecondBase },
                { "second base", Position.SecondBase },
                { "secondbase", Position.SecondBase },
                { "2b", Position.SecondBase },

                { "third baseman", Position.ThirdBase },
                { "third-baseman", Position.ThirdBase },
                { "thirdbaseman", Position.ThirdBase },
                { "third base", Position.ThirdBase },
                { "thirdbase", Position.ThirdBase },
                { "3b", Position.ThirdBase },

                { "shortstop", Position.Shortstop },
                { "short", Position.Shortstop },
                { "ss", Position.Shortstop },

                { "left fielder", Position.LeftField },
                { "left-fielder", Position.LeftField },
                { "leftfielder", Position.LeftField },
                { "left field", Position.LeftField },
                { "left-field", Position.LeftField },
                { "leftfield", Position.LeftField },
                { "left", Position.LeftField },
                { "lf", Position.LeftField },

                { "center fielder", Position.CenterField },
                { "center-fielder", Position.CenterField },
                { "centerfielder", Position.CenterField },
                { "center-field", Position.CenterField },
                { "centerfield", Position.CenterField },
                { "center", Position.CenterField },
                { "cf", Position.CenterField },

                { "right fielder", Position.RightField },
                { "right-fielder", Position.RightField },
                { "rightfielder", Position.RightField },
                { "right field", Position.RightField },
                { "right-field", Position.RightField },
                { "rightfield", Position.RightField },
                { "right", Position.RightField },
                { "rf", Position.RightField },

                { "designated hitter", Position.DesignatedHitter },
                { "designated-hitter", Position.DesignatedHitter },
                { "designatedhitter", Position.DesignatedHitter },
                { "dh", Position.DesignatedHitter },

                { "outfielder", Position.Outfield },
                { "outfield", Position.Outfield },
                { "of", Position.Outfield },

                { "infielder", Position.Infield },
                { "infield", Position.Infield },
                { "if", Position.Infield },

                { "pinchhitter", Position.PinchHitter },
                { "pinch hitter", Position.PinchHitter },
                { "pinch-hitter", Position.PinchHitter },
                { "ph", Position.PinchHitter },

                { "pinchrunner", Position.PinchRunner },
                { "pinch runner", Position.PinchRunner },
                { "pinch-runner", Position.PinchRunner },
                { "pr", Position.PinchRunner }
            };

        /// <summary>
        /// Every enum value needs an entry here, because GetPositionCode returns null for a missing
        /// one once debug assertions are off.
        /// </summary>
        private static readonly Dictionary<Position, string> PositionToString = new Dictionary<Position, string>()
        {
            { Position.Pitcher, "p" },
            { Position.Catcher, "c" },
            { Position.FirstBase, "1b" },
            { Position.SecondBase, "2b" },
            { Position.ThirdBase, "3b" },
            { Position.Shortstop, "ss" },
            { Position.LeftField, "lf" },
            { Position.CenterField, "cf" },
            { Position.RightField, "rf" },
            { Position.DesignatedHitter, "dh" },
            { Position.Outfield, "of" },
            { Position.Infield, "if" },
            { Position.PinchHitter, "ph" },
            { Position.PinchRunner, "pr" },
        };

        /// <summary>
        /// As with the codes, a missing entry here makes GetPositionName return null in release
        /// builds.
        /// </summary>
        private static readonly Dictionary<Position, string> PositionNames = new Dictionary<Position, string>()
        {
            { Position.Pitcher, "Pitcher" },
            { Position.Catcher, "Catcher" },
            { Position.FirstBase, "First Base" },
            { Position.SecondBase, "Second Base" },
            { Position.ThirdBase, "Third Base" },
            { Position.Shortstop, "Shortstop" },
            { Position.LeftField, "Left Field" },
            { Position.CenterField, "Center Field" },
            { Position.RightField, "Right Field" },
            { Position.DesignatedHitter, "Designated Hitter" },
            { Position.Outfield, "Outfield" },
            { Position.Infield, "Infield" },
            { Position.PinchHitter, "Pinch Hitter" },
            { Position.PinchRunner, "Pinch Runner" },
        };

        // Attributes
        private static readonly HashSet<Position> specificOutfieldPositions = new HashSet<Position>()
        {
            Position.LeftField, Position.CenterField, Position.RightField
        };

        /// <summary>
        /// Membership here matches the numeric range Pitcher..RightField that the enum's ordering
        /// comment describes.
        /// </summary>
        private static readonly HashSet<Position> specificDefensivePositions = new HashSet<Position>()
        {
            Position.Pitcher, Position.Catcher, Position.FirstBase, Position.SecondBase, Position.ThirdBase,
            Position.Shortstop, Position.LeftField, Position.CenterField, Position.RightField
        };

        // Checks is position is a specific outfield position (left, center, or right field)
        public static bool IsSpecificOutfieldPosition(this Position position)
        {
            return specificOutfieldPositions.Contains(position);
        }

        // Checks is position is a specific defensive position (pitcher, catcher, 1b, 2b, 3b, 
        // ss, lf, cf, rf)
        public static bool IsSpecificDefensivePosition(this Position position)
        {
            return specificDefensivePositions.Contains(position);
        }

        // Checks if a position is a specific position, i.e. you can have a batting
        // order of it being a playing in the game. This includes specific gaming positions and
        // the "dh" position
        public static bool IsSpecificPosition(this Position position)
        {
            // This is true for the nine defensive positions plus DesignatedHitter, which are
            // exactly the values with Chadwick numbers.
            return IsSpecificDefensivePosition(position) || position == Position.DesignatedHitter;
        }

        // Checks if a position is a "battery" position, i.e. a position that directly participates
        // in the battery
        public static bool IsBattery(this Position position)
        {
            return position == Position.Catcher || position == Position.Pitcher;
        }
        
        /* FORMATTING FUNCTIONS */
        
        // Format percentages nicely. The isValid determines if the value passed in is valid or not. isValid false
        // means the value will be rendered as dashes visually
        public static string FormatPercentage(double num, bool isValid)
        {
            // The dash placeholder uses the same culture decimal point, so invalid values line up
            // with formatted ones, e.g. .--- next to .333.
            return isValid ? FormatPercentage(num) : DecimalPoint + "---";
        }

        // Format a percentage (a value from 0 to 1 that corresponds to a percent)
        // to a nice display that most commonly used sports sites use
        // in stat displays. Used for existing batting percentages and expected win percenatage.
        public static string FormatPercentage(this double num)
        {
            string returnString = num.ToString("F3");
            // The F3 text is checked against the culture's decimal point, so a leading "0" is
            // dropped for any separator. The "-0" check comes first so that -0.25 renders as -.250
            // rather than being missed by the "0" check. Values of 1 or more keep their integer
            // digits, so 1.0 stays 1.000.
            return returnString.StartsWith("-0" + DecimalPoint) ? "-" + returnString.Substring(2) :
                    returnString.StartsWith("0" + DecimalPoint) ? returnString.Substring(1) :
                        returnString;
        }

        // Calculate the Pythagorean expected win percentage.
        // The formula is described at
        // http://www.baseball-reference.com/bullpen/Pythagorean_Theorem
        // The parameters are:
        // runsScored - The total number of runs scored for that team
        // runsAgainst - The total number of runs scored against that team
        // exponent - the exponent applied to runs scored and runs against.
        // The output is a percentage (0 to 1).
        // If runsScored and runsAgainst are both 0, it returns 0 as the expected win %
        public static double PythagoreanExpectedWinFraction(int runsScored, int runsAgainst,
                                                            double exponent = 1.81)
        {
            double winPercentage = 0;

            // This guard skips the 0/0 case, which would otherwise produce NaN, and returns 0
            // instead. With runs 700 and 600 at exponent 2, the result is 490000 / 850000, about
            // 0.576. Negative totals are not rejected here.
            if (runsScored + runsAgainst > 0)
            {
                double runsScoredPow = Math.Pow(runsScored, exponent);
                double runsAgainstPow = Math.Pow(runsAgainst, exponent);

                // If runsAgainst is 0 and runsScored is positive, the result is exactly 1. If
                // runsScored is 0, the result is 0.
                winPercentage = runsScoredPow / (runsScoredPow + runsAgainstPow);
            }

            return winPercentage;
        }
    }
}

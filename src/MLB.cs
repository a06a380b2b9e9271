/*
 * Maps baseball franchises to facts that depend on the season year. Given a Team code and a year,
 * the lookups return the nickname, city, division and league the franchise had that season.
 * GetTeamCode and FromBaseballReferenceTeamCode work the other way, turning free text or site
 * codes into the franchise's present code; for example, Montreal names resolve to Team.WSH. The
 * year-dependent methods compare the year with the named year constants at the top, testing year
 * >= constant to enter a state and year < constant to leave the one before. Bad input surfaces
 * only through Debug.Assert and sentinel values cast from -1. GetStandingsHtml downloads a
 * standings page, rebuilds one division table as HTML, and from September on adds a column
 * computed by GetEliminationNumber.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using MileTix;

namespace MileTix
{
    /// <summary>
    /// Holds only constants and static methods and keeps no state between calls. Each lookup is a
    /// switch over an enum or a lowercased string. The switch starts from a sentinel or null, and a
    /// closing Debug.Assert catches any case that left it unset. In release builds those asserts
    /// are compiled out, so callers receive the sentinel or null instead of a failure.
    /// </summary>
    public static class MLB
    {
        #region "Historical years constants"

        /// <summary>
        /// Each constant is the first season in which the named state holds. Lookups test year
        /// &gt;= constant for the new state and year &lt; constant for the state before it, so a
        /// change takes effect for the whole year named. Several constants share a value, such as
        /// the three 1876 entries, and the code sometimes compares against a different constant
        /// with the same number, e.g. QuakersInauguralYear where GothamsInauguralYear would give
        /// the same 1883.
        /// </summary>
        public const int NationalLeagueInauguralYear = 1876;
        public const int WhiteStockingsInauguralYear = 1876;            // first year
        public const int BostonNLTeamInauguralYear = 1876;
        public const int BostonNLTeamBecomesBeaneaters = 1883;
        public const int GothamsInauguralYear = 1883;
        public const int QuakersInauguralYear = 1883;
        public const int GothamsBecomeGiants = 1885;
        public const int QuakersBecomePhillies = 1885;
        public const int AlleghenysInauguralYear = 1887;
        public const int AlleghenysBecomePirates = 1891;
        public const int BridegroomsInauguralYear = 1890;
        public const int WhiteStockingsBecomeColts = 1890;
        public const int RedsInauguralYear = 1890;
        public const int NLBrownsInauguralYear = 1892;
        public const int ColtsBecomeOrphans = 1898;
        public const int BridegroomsBecomeSuperbas = 1899;
        public const int NLBrownsBecomePerfectos = 1899;
        public const int PerfectosBecomeCardinals = 1900;
        public const int OrphansBecomeCubs = 1902;
        public const int AmericanLeagueInauguralYear = 1901;
        public const int BeginningOfModernEra = 1901;
        public const int BrewersIInauguralYear = 1901;
        public const int AthleticsInauguralYear = 1901;
        public const int OriolesIInauguralYear = 1901;
        public const int AmericansInauguralYear = 1901;
        public const int BluesInauguralYear = 1901;
        public const int TigersInauguralYear = 1901;
        public const int SenatorsIInauguralYear = 1901;
        public const int WhiteSoxInauguralYear = 1901;
        public const int BrewersIMoveToStLouis = 1902;
        public const int BluesBecomeBroncos = 1902;
        public const int OriolesIMoveToNewYork = 1903;                  // became Highlanders
        public const int BroncosBecomeNaps = 1903;
        public const int BeaneatersBecomeDoves = 1907;
        public const int AmericansBecomeRedSox = 1908;
        public const int DovesBecomeRustlers = 1911;
        public const int RustlersBecomeBraves = 1912;
        public const int HighlandersBecomeYankees = 1913;
        public const int SuperbasBecomeRobins = 1914;
        public const int NapsBecomeIndians = 1915;
        public const int RobinsBecomeDodgers = 1932;
        /// <summary>
        /// Besides ending the Boston ranges for Team.ATL, this is the year from which GetTeamCode
        /// resolves the bare labels "boston" and "bos" to Team.BOS. Before it, those labels match
        /// no range and return InvalidTeam.
        /// </summary>
        public const int BravesMoveToMilwaukee = 1953;
        public const int RedsBecomeRedlegs = 1953;
        public const int ALBrownsMoveToBaltimore = 1954;
        public const int AthleticsMoveToKansasCity = 1955;
        /// <summary>
        /// Ends every Brooklyn range in GetTeamCode, which tests year &lt; 1958, and starts the Los
        /// Angeles labels and city, which test year &gt;= 1958.
        /// </summary>
        public const int DodgersMoveToLosAngeles = 1958;
        /// <summary>
        /// Splits Team.SF between New York and San Francisco: CityName gives "New York" for 1957
        /// and "San Francisco" for 1958, and the "nyg" label stops resolving at 1958.
        /// </summary>
        public const int GiantsMoveToSanFrancisco = 1958;
        public const int RedlegsBecomeRedsAgain = 1959;
        public const int SenatorsIMoveToMinnesota = 1961;               // became Twins
        public const int SenatorsIIInauguralYear = 1961;
        public const int AngelsInauguralYear = 1961;
        public const int BeginningOfExpansionEra = 1962;
        public const int Colt45sInauguralYear = 1962;
        public const int MetsInauguralYear = 1962;
        public const int Colt45sBecomeAstros = 1965;
        public const int AngelsMoveToCalifornia = 1965;
        public const int BravesMoveToAtlanta = 1966;
        public const int AthleticsMoveToOakland = 1968;
        /// <summary>
        /// ToDivision asserts that its year is at least this value, since the Division enum has no
        /// values for earlier seasons.
        /// </summary>
        public const int BeginningOfDivisionalPlay = 1969;
        public const int ExposInauguralYear = 1969;
        public const int PadresInauguralYear = 1969;
        public const int PilotsInauguralYear = 1969;
        public const int RoyalsInauguralYear = 1969;
        public const int PilotsMoveToMilwaukee = 1970;
        public const int SenatorsIIMoveToTexas = 1972;                  // became Rangers
        public const int BlueJaysInauguralYear = 1977;
        public const int MarinersInauguralYear = 1977;
        public const int MarlinsInauguralYear = 1993;
        public const int RockiesInauguralYear = 1993;
        /// <summary>
        /// ToDivision moves most franchises to their current division at this year. It tests year
        /// &lt; 1994 for the older division, so 1993 gives the old one and 1994 the new one.
        /// </summary>
        public const int DivisionRealignmentYear = 1994;
        public const int BeginningOfInterleaguePlay = 1997;
        public const int AngelsMoveToAnaheim = 1997;
        /// <summary>
        /// Used both as a league switch and a division switch for Team.MIL: ToLeague returns AL for
        /// 1969–1997 and NL from 1998. In GetTeamCode it decides whether "mil-n" means Team.MIL and
        /// ends the "mil-a" range.
        /// </summary>
        public const int BrewersIIMoveToNationalLeague = 1998;
        public const int DiamondbacksInauguralYear = 1998;
        public const int DevilRaysInauguralYear = 1998;
        /// <summary>
        /// Ends the Montreal labels and city for Team.WSH at 2004 and starts the Washington ones at
        /// 2005. TeamNickname switches from "Expos" to "Nationals" here as well.
        /// </summary>
        public const int ExposMoveToWashington = 2005;
        public const int AngelsMoveBackToLosAngeles = 2005;
        public const int DevilRaysBecomeRays = 2008;
        public const int MarlinsMoveToMiami = 2012;
        /// <summary>
        /// Moves Team.HOU from NL to AL in ToLeague and from NLC to ALW in ToDivision. It also
        /// splits the league-suffixed codes "hou-n" (1962–2012) and "hou-a" (2013 on) in
        /// GetTeamCode.
        /// </summary>
        public const int AstrosMoveToAmericanLeague = 2013;

        #endregion

        #region Enums

        /// <summary>
        /// Thirty present franchise codes, listed five per division in the order NL East, NL
        /// Central, NL West, AL East, AL Central, AL West. Earlier names and cities of a franchise
        /// resolve to the code it uses now. For example, the Seattle Pilots map to MIL and the
        /// first Washington Senators to MIN.
        /// </summary>
        public enum Team { NYM, WSH, PHI, MIA, ATL, PIT, CIN, STL, CHC, MIL, LAD, SD, SF, ARI, COL, NYY, TOR, BOS, BAL, TB, CHW, DET, MIN, KC, CLE, HOU, LAA, SEA, OAK, TEX };

        /// <summary>
        /// Six divisions, three per league. ToLeague(Division) reads the league off these
        /// groupings, and FullDivisionName adds the "ern" suffix to the East and West values only.
        /// </summary>
        public enum Division { NLE, NLC, NLW, ALE, ALC, ALW };

        /// <summary>
        /// Two leagues. The year-aware ToLeague(Team, int) changes the answer only for Team.MIL and
        /// Team.HOU.
        /// </summary>
        public enum League { NL, AL };

        /// <summary>
        /// Phases of play; SeriesTypeName gives each of the six values its display text.
        /// </summary>
        public enum SeriesType { SpringTraining, RegularSeason, WildcardGame, DivisonSeries, LeagueSeries, WorldSeries };

        /// <summary>
        /// Sentinel outside the declared range. Enum.IsDefined returns false for it, so the asserts
        /// at the top of each lookup reject it as input. GetTeamCode and
        /// FromBaseballReferenceTeamCode return it when no case and year range match.
        /// </summary>
        public const Team InvalidTeam = (Team)(-1);

        /// <summary>
        /// Starting value in ToDivision. The closing Enum.IsDefined assert fails if no case
        /// replaced it.
        /// </summary>
        public const Division InvalidDivision = (Division)(-1);

        /// <summary>
        /// Starting value in both ToLeague overloads, checked by their closing asserts.
        /// </summary>
        public const League InvalidLeague = (League)(-1);

        /// <summary>
        /// Sentinel for SeriesType, mirroring the other -1 casts. Enum.IsDefined rejects it, so
        /// SeriesTypeName would assert on it.
        /// </summary>
        public const SeriesType InvalidSeriesType = (SeriesType)(-1);

        #endregion

        #region Team-related functions (taking into account team relocations: San Francisco == New York in 1957; Philadelphia Athletics == Oakland before 1968)

        /// <summary>
        /// Returns the first season of the franchise now known by this code, taken from its
        /// earliest predecessor's constant. For example, Team.SF returns GothamsInauguralYear
        /// (1883) and Team.LAD returns BridegroomsInauguralYear (1890). Unlike the other lookups it
        /// takes no year.
        /// </summary>
        public static int InauguralYear(Team team)
        {
            Debug.Assert(Enum.IsDefined(typeof(Team), team));

            // Stays -1 only when no case matches. That happens for an undefined enum value, which
            // also trips the asserts in debug builds.
            int year = -1;
            switch (team)
            {
                case Team.NYM:
                    year = MetsInauguralYear;
                    break;
                case Team.WSH:
                    year = ExposInauguralYear;
                    break;
                case Team.PHI:
                    year = QuakersInauguralYear;
                    break;
                case Team.MIA:
                    year = MarlinsInauguralYear;
                    break;
                case Team.ATL:
                    year = NationalLeagueInauguralYear;
                    break;
                case Team.PIT:
                    year = AlleghenysInauguralYear;
                    break;
                case Team.CIN:
                    year = RedsInauguralYear;
                    break;
                case Team.STL:
                    year = NLBrownsInauguralYear;
                    break;
                case Team.CHC:
                    year = NationalLeagueInauguralYear;
                    break;
                case Team.MIL:
                    year = PilotsInauguralYear;
                    break;
                case Team.LAD:
                    year = BridegroomsInauguralYear;
                    break;
                case Team.SD:
                    year = PadresInauguralYear;
                    break;
                case Team.SF:
                    year = GothamsInauguralYear;
                    break;
                case Team.ARI:
                    year = DiamondbacksInauguralYear;
                    break;
                case Team.COL:
                    year = RockiesInauguralYear;
                    break;
                case Team.NYY:
                    year = OriolesIInauguralYear;
                    break;
                case Team.TOR:
                    year = BlueJaysInauguralYear;
                    break;
                case Team.BOS:
                    year = AmericansInauguralYear;
                    break;
                case Team.BAL:
                    year = OriolesIInauguralYear;
                    break;
                case Team.TB:
                    year = DevilRaysInauguralYear;
                    break;
                case Team.CHW:
                    year = WhiteSoxInauguralYear;
                    break;
                case Team.DET:
                    year = TigersInauguralYear;
                    break;
                case Team.MIN:
                    year = SenatorsIInauguralYear;
                    break;
                case Team.KC:
                    year = RoyalsInauguralYear;
                    break;
                case Team.CLE:
                    year = BrewersIInauguralYear;
                    break;
                case Team.HOU:
                    year = Colt45sInauguralYear;
                    break;
                case Team.LAA:
                    year = AngelsInauguralYear;
                    break;
                case Team.SEA:
                    year = MarinersInauguralYear;
                    break;
                case Team.OAK:
                    year = AthleticsInauguralYear;
                    break;
                case Team.TEX:
                    year = SenatorsIIInauguralYear;
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }
            return year;
        }

        /// <summary>
        /// Resolves free text to the present franchise code that the text referred to in the given
        /// year. The text can be a full name, nickname, city or several abbreviation styles,
        /// including league-suffixed forms such as "-n" and "-a". Each case accepts its labels only
        /// within a year range built from the constants. The same word can therefore map to
        /// different franchises, or to none, depending on the year. When no range fits, teamID
        /// stays InvalidTeam and the final assert reports it.
        /// </summary>
        public static Team GetTeamCode(string team, int year)
        {
            Debug.Assert(team != null);

            Team teamID = InvalidTeam;
            // Matching is an exact comparison after Trim and ToLower, so case and outer whitespace
            // are ignored. Inner spacing and punctuation must match a label exactly. That is why
            // "colt .45s", "colt 45s" and their apostrophe forms are listed separately, and why
            // combined names such as "cincinnati reds/cincinnati redlegs" are their own labels.
            switch (team.Trim().ToLower())
            {
                // Accepted from GothamsInauguralYear up to, but not including,
                // GothamsBecomeGiants. "gothams" with 1884 gives Team.SF, while with 1885 it stays
                // InvalidTeam.
                case "new york gothams":
                case "gothams":
                    if (year >= GothamsInauguralYear && year < GothamsBecomeGiants)
                        teamID = Team.SF;
                    break;
                // Covers the franchise's whole New York span, 1883 through 1957, whatever its
                // nickname that year.
                case "nyg":
                    if (year >= GothamsInauguralYear && year < GiantsMoveToSanFrancisco)
                        teamID = Team.SF;
                    break;
                case "new york giants":
                    if (year >= GothamsBecomeGiants && year < GiantsMoveToSanFrancisco)
                        teamID = Team.SF;
                    break;
                // Resolves only for 1958 through 1961, to Team.NYY. Every other year leaves
                // InvalidTeam.
                case "new york":
                case "ny":
                    if (year >= GiantsMoveToSanFrancisco && year < MetsInauguralYear)
                        teamID = Team.NYY;
                    break;
                // Two franchises share this code by year. From 1962 it gives Team.NYM; for
                // 1883–1957 it gives Team.SF; for 1958–1961 it stays InvalidTeam.
                case "ny-n":
                case "nyn":
                    if (year >= MetsInauguralYear)
                        teamID = Team.NYM;
                    else if (year >= QuakersInauguralYear && year < GiantsMoveToSanFrancisco)
                        teamID = Team.SF;
                    break;
                case "new york mets":
                case "mets":
                case "nym":
                    if (year >= MetsInauguralYear)
                        teamID = Team.NYM;
                    break;
                // Any Montreal label resolves to Team.WSH, but only for 1969–2004. From 2005 these
                // labels return InvalidTeam and the Washington labels below take over.
                case "montreal expos":
                case "montreal":
                case "expos":
                case "mon":
                case "mon-n":
                case "mtl":
                case "mtl-n":
                    if (year >= ExposInauguralYear && year < ExposMoveToWashington)
                        teamID = Team.WSH;
                    break;
                case "washington nationals":
                case "nationals":
                case "wsh":
                case "wsh-n":
                case "was":
                case "was-n":
                    if (year >= ExposMoveToWashington)
                        teamID = Team.WSH;
                    break;
                // The city alone resolves only in years the code treats as having one candidate.
                // 1955 on and 1883–1900 give Team.PHI, while 1901–1954 leaves InvalidTeam. Trace:
                // 1930 fails >= 1955, then fails < 1901, so no assignment.
                case "philadelphia":
                case "phi":
                    if (year >= AthleticsMoveToKansasCity)
                        teamID = Team.PHI;
                    else if (year >= QuakersInauguralYear && year < AmericanLeagueInauguralYear)
                        teamID = Team.PHI;
                    break;
                // Accepted for 1883 and 1884 only. The lower bound uses GothamsInauguralYear,
                // which has the same value as QuakersInauguralYear.
                case "philadelphia quakers":
                case "quakers":
                    if (year >= GothamsInauguralYear && year < QuakersBecomePhillies)
                        teamID = Team.PHI;
                    break;
                case "philadelphia phillies":
                case "phillies":
                case "phi-n":
                case "phn":
                    if (year >= QuakersBecomePhillies)
                        teamID = Team.PHI;
                    break;
                // The nickname and "flo" accept any year from 1993. The "florida" labels below
                // stop at 2011 and the "miami" labels start at 2012.
                case "marlins":
                case "flo":
                    if (year >= MarlinsInauguralYear)
                        teamID = Team.MIA;
                    break;
                case "florida marlins":
                case "florida":
                case "fla":
                case "fla-n":
                    if (year >= MarlinsInauguralYear && year < MarlinsMoveToMiami)
                        teamID = Team.MIA;
                    break;
                case "miami marlins":
                case "miami":
                case "mia":
                case "mia-n":
                    if (year >= MarlinsMoveToMiami)
                        teamID = Team.MIA;
                    break;
                // The Boston NL labels form consecutive half-open ranges, each ending at the year
                // the next name starts. For any year from 1876 to 1952 exactly one of them
                // accepts: "boston nl team" 1876–1882, "beaneaters" 1883–1906, "doves" 1907–1910,
                // "rustlers" 1911 and "boston braves" 1912–1952.
                case "boston nl team":
                    if (year >= BostonNLTeamInauguralYear && year < BostonNLTeamBecomesBeaneaters)
                        teamID = Team.ATL;
                    break;
                case "boston beaneaters":
                case "beaneaters":
                    if (year >= BostonNLTeamBecomesBeaneaters && year < BeaneatersBecomeDoves)
                        teamID = Team.ATL;
                    break;
                case "boston doves":
                case "doves":
                    if (year >= BeaneatersBecomeDoves && year < DovesBecomeRustlers)
                        teamID = Team.ATL;
                    break;
                case "boston rustlers":
                case "rustlers":
                    if (year >= DovesBecomeRustlers && year < RustlersBecomeBraves)
                        teamID = Team.ATL;
                    break;
                case "boston braves":
                    if (year >= RustlersBecomeBraves && year < BravesMoveToMilwaukee)
                        teamID = Team.ATL;
                    break;
                // 1953–1965 only; both ends come from the two Braves move constants.
                case "milwaukee braves":
                    if (year >= BravesMoveToMilwaukee && year < BravesMoveToAtlanta)
                        teamID = Team.ATL;
                    break;
                // The nickname without a city accepts every year from 1912 on, across Boston,
                // Milwaukee and Atlanta.
                case "braves":
                    if (year >= RustlersBecomeBraves)
                        teamID = Team.ATL;
                    break;
                case "atlanta braves":
                case "atlanta":
                case "atl":
                case "atl-n":
                    if (year >= BravesMoveToAtlanta)
                        teamID = Team.ATL;
                    break;
                // League-suffixed codes split at AstrosMoveToAmericanLeague, so "hou-n" with 2013
                // returns InvalidTeam while "hou-a" with 2013 returns Team.HOU.
                case "hou-n":
                    if (year >= Colt45sInauguralYear && year < AstrosMoveToAmericanLeague)
                        teamID = Team.HOU;
                    break;
                case "hou-a":
                    if (year >= AstrosMoveToAmericanLeague)
                        teamID = Team.HOU;
                    break;
                case "houston":
                case "hou":
                    if (year >= Colt45sInauguralYear)
                        teamID = Team.HOU;
                    break;
                // All eight spellings accept 1962 through 1964; from 1965 the Astros labels apply.
                case "houston colt .45s":
                case "houston colt 45s":
                case "houston colt .45's":
                case "houston colt 45's":
                case "colt .45s":
                case "colt 45s":
                case "colt .45's":
                case "colt 45's":
                    if (year >= Colt45sInauguralYear && year < Colt45sBecomeAstros)
                        teamID = Team.HOU;
                    break;
                case "houston astros":
                case "astros":
                    if (year >= Colt45sBecomeAstros)
                        teamID = Team.HOU;
                    break;
                // The city names the two franchises it is split between. 1954 on and 1892–1901
                // give Team.STL, and 1902–1953 leaves InvalidTeam.
                case "stl":
                case "saint louis":
                case "st. louis":
                    if (year >= ALBrownsMoveToBaltimore)
                        teamID = Team.STL;
                    else if (year >= NLBrownsInauguralYear && year < BrewersIMoveToStLouis)
                        teamID = Team.STL;
                    break;
                // The Cardinals and Perfectos labels are not split by nickname year; each accepts
                // any year from 1892.
                case "saint louis cardinals":
                case "st. louis cardinals":
                case "cardinals":
                case "saint louis perfectos":
                case "st. louis perfectos":
                case "perfectos":
                case "stl-n":
                case "sln":
                    if (year >= NLBrownsInauguralYear)
                        teamID = Team.STL;
                    break;
                // Accepted 1876–1889, then "chicago colts" takes 1890–1897 and "orphans"
                // 1898–1901.
                case "chicago white stockings":
                case "white stockings":
                    if (year >= NationalLeagueInauguralYear && year < WhiteStockingsBecomeColts)
                        teamID = Team.CHC;
                    break;
                case "chicago colts":
                    if (year >= WhiteStockingsBecomeColts && year < ColtsBecomeOrphans)
                        teamID = Team.CHC;
                    break;
                // Chosen by year between two franchises. 1962–1964 gives Team.HOU and 1890–1897
                // gives Team.CHC. The lower Chicago bound uses BridegroomsInauguralYear, equal in
                // value to WhiteStockingsBecomeColts.
                case "colts":
                    if (year >= Colt45sInauguralYear && year < Colt45sBecomeAstros)
                        teamID = Team.HOU;
                    else if (year >= BridegroomsInauguralYear && year < ColtsBecomeOrphans)
                        teamID = Team.CHC;
                    break;
                case "chicago orphans":
                case "orphans":
                    if (year >= ColtsBecomeOrphans && year < OrphansBecomeCubs)
                        teamID = Team.CHC;
                    break;
                case "chc":
                    if (year >= OrphansBecomeCubs)
                        teamID = Team.CHC;
                    else if (year >= BridegroomsInauguralYear && year < ColtsBecomeOrphans)
                        teamID = Team.CHC;
                    break;
                case "chicago cubs":
                case "cubs":
                    if (year >= OrphansBecomeCubs)
                        teamID = Team.CHC;
                    break;
                // The bare city accepts 1876 through 1900 only. From 1901 the code has two Chicago
                // franchises, so these labels return InvalidTeam.
                case "chicago":
                case "chi":
                    if (year >= NationalLeagueInauguralYear && year < AmericanLeagueInauguralYear)
                        teamID = Team.CHC;
                    break;
                // The NL-suffixed codes accept every year from 1876.
                case "chi-n":
                case "chn":
                    if (year >= NationalLeagueInauguralYear)
                        teamID = Team.CHC;
                    break;
                // Every Pittsburgh label, nickname or not, accepts any year from 1887. None is
                // split at AlleghenysBecomePirates.
                case "pittsburgh":
                case "pittsburgh alleghenys":
                case "alleghenys":
                case "pittsburgh pirates":
                case "pirates":
                case "pit":
                case "pit-n":
                    if (year >= AlleghenysInauguralYear)
                        teamID = Team.PIT;
                    break;
                // All Cincinnati labels, including both slash-joined combined names, give Team.CIN
                // from 1890 whatever nickname was in use.
                case "cincinnati redlegs/cincinnati reds":
                case "cincinnati reds/cincinnati redlegs":
                case "cincinnati reds":
                case "cincinnati redlegs":
                case "cincinnati":
                case "reds":
                case "redlegs":
                case "cin":
                case "cin-n":
                    if (year >= RedsInauguralYear)
                        teamID = Team.CIN;
                    break;
                // Covers the franchise's Boston years, 1876–1952, under any nickname.
                case "bos-n":
                    if (year >= BostonNLTeamInauguralYear && year < BravesMoveToMilwaukee)
                        teamID = Team.ATL;
                    break;
                // 1998 on gives Team.MIL and 1953–1965 gives Team.ATL; other years leave
                // InvalidTeam.
                case "mil-n":
                    if (year >= BrewersIIMoveToNationalLeague)
                        teamID = Team.MIL;
                    else if (year >= BravesMoveToMilwaukee && year < BravesMoveToAtlanta)
                        teamID = Team.ATL;
                    break;
                case "mln":
                    if (year >= BravesMoveToMilwaukee && year < BravesMoveToAtlanta)
                        teamID = Team.ATL;
                    break;
                // Three-way split, tested newest first. 1970 on gives Team.MIL, 1953–1965
                // Team.ATL, and 1901 Team.BAL, whose franchise began there. 1902–1952 and
                // 1966–1969 leave InvalidTeam.
                case "milwaukee":
                case "mil":
                    if (year >= PilotsMoveToMilwaukee)
                        teamID = Team.MIL;
                    else if (year >= BravesMoveToMilwaukee && year < BravesMoveToAtlanta)
                        teamID = Team.ATL;
                    else if (year >= BrewersIInauguralYear && year < BrewersIMoveToStLouis)
                        teamID = Team.BAL;
                    break;
                // 1970 on gives Team.MIL and 1901 gives Team.BAL. The ranges apply alike to all
                // four labels.
                case "milwaukee brewers":
                case "brewers":
                case "milwaukee brewers i":
                case "brewers i":
                    if (year >= PilotsMoveToMilwaukee)
                        teamID = Team.MIL;
                    else if (year >= BrewersIInauguralYear && year < BrewersIMoveToStLouis)
                        teamID = Team.BAL;
                    break;
                // 1970–1997 gives Team.MIL and 1901 gives Team.BAL.
                case "mil-a":
                    if (year >= PilotsMoveToMilwaukee && year < BrewersIIMoveToNationalLeague)
                        teamID = Team.MIL;
                    else if (year >= BrewersIInauguralYear && year < BrewersIMoveToStLouis)
                        teamID = Team.BAL;
                    break;
                // Covers 1890–1957 under any Brooklyn nickname.
                case "brooklyn":
                case "bro":
                case "bro-n":
                case "brn":
                    if (year >= BridegroomsInauguralYear && year < DodgersMoveToLosAngeles)
                        teamID = Team.LAD;
                    break;
                // Brooklyn nickname chain: "bridegrooms" 1890–1898, "superbas" 1899–1913, "robins"
                // 1914–1931, then "dodgers" from 1932 with no upper bound.
                case "brooklyn bridegrooms":
                case "bridegrooms":
                    if (year >= BridegroomsInauguralYear && year < BridegroomsBecomeSuperbas)
                        teamID = Team.LAD;
                    break;
                case "brooklyn superbas":
                case "superbas":
                    if (year >= BridegroomsBecomeSuperbas && year < SuperbasBecomeRobins)
                        teamID = Team.LAD;
                    break;
                case "brooklyn robins":
                case "robins":
                    if (year >= SuperbasBecomeRobins && year < RobinsBecomeDodgers)
                        teamID = Team.LAD;
                    break;
                case "brooklyn dodgers":
                case "dodgers":
                    if (year >= RobinsBecomeDodgers)
                        teamID = Team.LAD;
                    break;
                // The Los Angeles labels here, including "la", give Team.LAD from 1958. The Angels
                // labels are matched in their own case further down.
                case "los angeles dodgers":
                case "los angeles":
                case "la":
                case "lad":
                case "la-n":
                case "lan":
                    if (year >= DodgersMoveToLosAngeles)
                        teamID = Team.LAD;
                    break;
                // The lower bound uses ExposInauguralYear, equal in value to PadresInauguralYear,
                // so these labels accept 1969 on.
                case "san diego padres":
                case "san diego":
                case "padres":
                case "sd":
                case "sdp":
                case "sd-n":
                case "sdn":
                    if (year >= ExposInauguralYear)
                        teamID = Team.SD;
                    break;
                // The nickname alone accepts every year from 1885 in either city. "gothams" covers
                // the two years before that.
                case "giants":
                    if (year >= GothamsBecomeGiants)
                        teamID = Team.SF;
                    break;
                // Accepted from 1958. New York years go through "nyg", "new york giants" or
                // "giants".
                case "new york giants/san francisco giants":
                case "san francisco giants":
                case "san francisco":
                case "sfg":
                case "sfo":
                case "sf":
                case "sfn":
                case "sf-n":
                    if (year >= GiantsMoveToSanFrancisco)
                        teamID = Team.SF;
                    break;
                case "arizona diamondbacks":
                case "arizona":
                case "diamondbacks":
                case "ari":
                case "ari-n":
                    if (year >= DiamondbacksInauguralYear)
                        teamID = Team.ARI;
                    break;
                case "colorado rockies":
                case "colorado":
                case "rockies":
                case "col":
                case "col-n":
                    if (year >= RockiesInauguralYear)
                        teamID = Team.COL;
                    break;
                // Accepted from 1903 under any nickname. "highlanders" covers 1903–1912 and
                // "yankees" 1913 on.
                case "ny-a":
                case "nya":
                    if (year >= OriolesIMoveToNewYork)
                        teamID = Team.NYY;
                    break;
                case "new york highlanders":
                case "highlanders":
                    if (year >= OriolesIMoveToNewYork && year < HighlandersBecomeYankees)
                        teamID = Team.NYY;
                    break;
                case "new york yankees":
                case "yankees":
                case "nyy":
                    if (year >= HighlandersBecomeYankees)
                        teamID = Team.NYY;
                    break;
                case "toronto blue jays":
                case "toronto":
                case "blue jays":
                case "tor":
                case "tor-a":
                    if (year >= BlueJaysInauguralYear)
                        teamID = Team.TOR;
                    break;
                // The bare city resolves to Team.BOS only from 1953. For 1876–1952 it leaves
                // InvalidTeam.
                case "boston":
                case "bos":
                    if (year >= BravesMoveToMilwaukee)
                        teamID = Team.BOS;
                    break;
                // All these labels, "americans" included, accept any year from 1901. None is split
                // at AmericansBecomeRedSox.
                case "boston americans":
                case "americans":
                case "boston red sox":
                case "red sox":
                case "bos-a":
                    if (year >= AmericansInauguralYear)
                        teamID = Team.BOS;
                    break;
                // Two franchises used this nickname. 1902–1953 gives Team.BAL and 1892–1898 gives
                // Team.STL; the St. Louis NL range stops at NLBrownsBecomePerfectos.
                case "saint louis browns":
                case "st. louis browns":
                case "browns":
                    if (year >= BrewersIMoveToStLouis && year < ALBrownsMoveToBaltimore)
                        teamID = Team.BAL;
                    else if (year >= NLBrownsInauguralYear && year < NLBrownsBecomePerfectos)
                        teamID = Team.STL;
                    break;
                case "stl-a":
                case "sla":
                    if (year >= BrewersIMoveToStLouis && year < ALBrownsMoveToBaltimore)
                        teamID = Team.BAL;
                    break;
                // 1954 on gives Team.BAL. 1901–1902 gives Team.NYY, the code of the franchise that
                // began as Orioles I.
                case "baltimore orioles":
                case "baltimore":
                case "orioles":
                case "o's":
                case "os":
                case "bal":
                case "bal-a":
                    if (year >= ALBrownsMoveToBaltimore)
                        teamID = Team.BAL;
                    else if (year >= OriolesIInauguralYear && year < OriolesIMoveToNewYork)
                        teamID = Team.NYY;
                    break;
                // Both nicknames and all codes accept 1998 on, with no split at
                // DevilRaysBecomeRays.
                case "tampa bay devil rays":
                case "tampa bay rays":
                case "tampa bay":
                case "devil rays":
                case "rays":
                case "tb":
                case "tb-a":
                case "tba":
                case "tbr":
                    if (year >= DevilRaysInauguralYear)
                        teamID = Team.TB;
                    break;
                case "chicago white sox":
                case "white sox":
                case "chw":
                case "chi-a":
                case "cha":
                    if (year >= BrewersIInauguralYear)
                        teamID = Team.CHW;
                    break;
                // City and codes accept 1901 on. The nickname labels below split that span at
                // 1902, 1903 and 1915.
                case "cleveland":
                case "cle":
                case "cle-a":
                    if (year >= BluesInauguralYear)
                        teamID = Team.CLE;
                    break;
                case "cleveland blues":
                case "blues":
                    if (year >= BrewersIInauguralYear && year < BluesBecomeBroncos)
                        teamID = Team.CLE;
                    break;
                case "cleveland broncos":
                case "broncos":
                    if (year >= BluesBecomeBroncos && year < BroncosBecomeNaps)
                        teamID = Team.CLE;
                    break;
                case "cleveland naps":
                case "naps":
                    if (year >= BroncosBecomeNaps && year < NapsBecomeIndians)
                        teamID = Team.CLE;
                    break;
                case "cleveland indians":
                case "indians":
                    if (year >= NapsBecomeIndians)
                        teamID = Team.CLE;
                    break;
                // Three franchises have used this city, tested newest first with disjoint ranges.
                // 2005 on gives Team.WSH, 1961–1971 gives Team.TEX and 1901–1960 gives Team.MIN.
                // 1972–2004 leaves InvalidTeam.
                case "washington":
                    if (year >= ExposMoveToWashington)
                        teamID = Team.WSH;
                    else if (year >= SenatorsIIInauguralYear && year < SenatorsIIMoveToTexas)
                        teamID = Team.TEX;
                    else if (year >= SenatorsIInauguralYear && year < SenatorsIMoveToMinnesota)
                        teamID = Team.MIN;
                    break;
                // The numbered codes name one Senators franchise each: "ws1" 1901–1960 to
                // Team.MIN, "ws2" 1961–1971 to Team.TEX.
                case "ws1":
                    if (year >= SenatorsIInauguralYear && year < SenatorsIMoveToMinnesota)
                        teamID = Team.MIN;
                    break;
                case "ws2":
                    if (year >= SenatorsIIInauguralYear && year < SenatorsIIMoveToTexas)
                        teamID = Team.TEX;
                    break;
                // Resolved like "washington" without the Nationals branch. 1961–1971 gives
                // Team.TEX and 1901–1960 gives Team.MIN.
                case "washington senators":
                case "senators":
                case "was-a":
                    if (year >= SenatorsIIInauguralYear && year < SenatorsIIMoveToTexas)
                        teamID = Team.TEX;
                    else if (year >= SenatorsIInauguralYear && year < SenatorsIMoveToMinnesota)
                        teamID = Team.MIN;
                    break;
                case "minnesota twins":
                case "minnesota":
                case "twins":
                case "min":
                case "min-a":
                    if (year >= SenatorsIMoveToMinnesota)
                        teamID = Team.MIN;
                    break;
                case "detroit tigers":
                case "detroit":
                case "tigers":
                case "det":
                case "det-a":
                    if (year >= TigersInauguralYear)
                        teamID = Team.DET;
                    break;
                // 1969 on gives Team.KC and 1955–1967 gives Team.OAK. 1968, between the two,
                // leaves InvalidTeam.
                case "kc":
                case "kansas city":
                case "kc-a":
                case "kca":
                    if (year >= RoyalsInauguralYear)
                        teamID = Team.KC;
                    else if (year >= AthleticsMoveToKansasCity && year < AthleticsMoveToOakland)
                        teamID = Team.OAK;
                    break;
                case "kansas city athletics":
                case "kansas city a's":
                case "kansas city as":
                case "kc a's":
                case "kc as":
                    if (year >= AthleticsMoveToKansasCity && year < AthleticsMoveToOakland)
                        teamID = Team.OAK;
                    break;
                case "kansas city royals":
                case "royals":
                case "kcr":
                    if (year >= RoyalsInauguralYear)
                        teamID = Team.KC;
                    break;
                // Only 1969 falls in the Pilots range, since PilotsMoveToMilwaukee is 1970.
                case "seattle pilots/milwaukee brewers":
                case "seattle pilots":
                case "pilots":
                case "sep":
                    if (year >= PilotsInauguralYear && year < PilotsMoveToMilwaukee)
                        teamID = Team.MIL;
                    break;
                // 1977 on gives Team.SEA and 1969 gives Team.MIL; 1970–1976 leaves InvalidTeam.
                case "seattle":
                case "sea-a":
                case "sea":
                    if (year >= MarinersInauguralYear)
                        teamID = Team.SEA;
                    else if (year >= PilotsInauguralYear && year < PilotsMoveToMilwaukee)
                        teamID = Team.MIL;
                    break;
                case "seattle mariners":
                case "mariners":
                case "m's":
                case "ms":
                    if (year >= MarinersInauguralYear)
                        teamID = Team.SEA;
                    break;
                // The nickname alone accepts every year from 1901 in any of the three cities.
                case "athletics":
                case "a's":
                case "as":
                    if (year >= AthleticsInauguralYear)
                        teamID = Team.OAK;
                    break;
                // Philadelphia-specific labels accept 1901–1954; the Kansas City labels take
                // 1955–1967.
                case "philadelphia athletics":
                case "philadelphia a's":
                case "philadelphia as":
                case "phi-a":
                case "pha":
                    if (year >= AthleticsInauguralYear && year < AthleticsMoveToKansasCity)
                        teamID = Team.OAK;
                    break;
                case "oakland athletics":
                case "oakland a's":
                case "oakland as":
                case "oakland":
                case "oak":
                case "oak-a":
                    if (year >= AthleticsMoveToOakland)
                        teamID = Team.OAK;
                    break;
                // Every Angels label, whatever city it names, accepts any year from 1961.
                // CityName, not this method, tells the cities apart by year.
                case "los angeles angels/california angels":
                case "anaheim angels/los angeles angels of anaheim":
                case "los angeles angels of anaheim":
                case "los angeles angels":
                case "california angels":
                case "anaheim angels":
                case "angels":
                case "laa":
                case "la-a":
                case "california":
                case "cal":
                case "cal-a":
                case "anaheim":
                case "ana":
                case "ana-a":
                    if (year >= AngelsInauguralYear)
                        teamID = Team.LAA;
                    break;
                case "washington senators ii":
                case "senators ii":
                    if (year >= SenatorsIIInauguralYear && year < SenatorsIIMoveToTexas)
                        teamID = Team.TEX;
                    break;
                case "texas rangers":
                case "texas":
                case "rangers":
                case "tex":
                case "tex-a":
                    if (year >= SenatorsIIMoveToTexas)
                        teamID = Team.TEX;
                    break;
                case "washington senators i":
                case "senators i":
                    if (year >= SenatorsIInauguralYear && year < SenatorsIMoveToMinnesota)
                        teamID = Team.MIN;
                    break;
                // An unknown label asserts here in debug builds. In release it leaves InvalidTeam,
                // which is returned.
                default:
                    Debug.Assert(false);
                    break;
            }
            // Also fires when a label matched but the year lay outside every range for it, e.g.
            // "gothams" with 1900.
            Debug.Assert(teamID != InvalidTeam);
            return teamID;
        }

        /// <summary>
        /// Returns the nickname in force for the given season. Each franchise's tests run from the
        /// newest constant backwards, so the first one that passes wins. Team.CHC with 1899 fails
        /// &gt;= 1902, passes &gt;= 1898 and returns "Orphans". A year before the franchise's first
        /// season leaves null, which the final assert reports; release builds return null.
        /// </summary>
        public static string TeamNickname(Team team, int year)
        {
            Debug.Assert(Enum.IsDefined(typeof(Team), team));

            string nickname = null;
            switch (team)
            {
                case Team.NYM:
                    if (year >= MetsInauguralYear)
                        nickname = "Mets";
                    break;
                case Team.WSH:
                    if (year >= ExposMoveToWashington)
                        nickname = "Nationals";
                    else if (year >= ExposInauguralYear)
                        nickname = "Expos";
                    break;
                case Team.PHI:
                    if (year >= QuakersBecomePhillies)
                        nickname = "Phillies";
                    else if (year >= QuakersInauguralYear)
                        nickname = "Quakers";
                    break;
                case Team.MIA:
                    if (year >= MarlinsInauguralYear)
                        nickname = "Marlins";
                    break;
                // Five names in sequence. Years before 1883 give the placeholder "NL Team", which
                // FullTeamName turns into "Boston NL Team".
                case Team.ATL:
                    if (year >= RustlersBecomeBraves)
                        nickname = "Braves";
                    else if (year >= DovesBecomeRustlers)
                        nickname = "Rustlers";
                    else if (year >= BeaneatersBecomeDoves)
                        nickname = "Doves";
                    else if (year >= BostonNLTeamBecomesBeaneaters)
                        nickname = "Beaneaters";
                    else if (year >= NationalLeagueInauguralYear)
                        nickname = "NL Team";
                    break;
                case Team.HOU:
                    if (year >= Colt45sBecomeAstros)
                        nickname = "Astros";
                    else if (year >= Colt45sInauguralYear)
                        nickname = "Colt .45s";
                    break;
                case Team.PIT:
                    if (year >= AlleghenysBecomePirates)
                        nickname = "Pirates";
                    else if (year >= AlleghenysInauguralYear)
                        nickname = "Alleghenys";
                    break;
                // "Reds" appears twice because the name became "Redlegs" for 1953–1958 and
                // returned in 1959. The newest test must come first, or 1960 would return
                // "Redlegs".
                case Team.CIN:
                    if (year >= RedlegsBecomeRedsAgain)
                        nickname = "Reds";
                    else if (year >= RedsBecomeRedlegs)
                        nickname = "Redlegs";
                    else if (year >= RedsInauguralYear)
                        nickname = "Reds";
                    break;
                case Team.STL:
                    if (year >= PerfectosBecomeCardinals)
                        nickname = "Cardinals";
                    else if (year >= NLBrownsBecomePerfectos)
                        nickname = "Perfectos";
                    else if (year >= NLBrownsInauguralYear)
                        nickname = "Browns";
                    break;
                case Team.CHC:
                    if (year >= OrphansBecomeCubs)
                        nickname = "Cubs";
                    else if (year >= ColtsBecomeOrphans)
                        nickname = "Orphans";
                    else if (year >= WhiteStockingsBecomeColts)
                        nickname = "Colts";
                    else if (year >= NationalLeagueInauguralYear)
                        nickname = "White Stockings";
                    break;
                // "Pilots" covers 1969 only and "Brewers" starts in 1970, matching the city switch
                // in CityName.
                case Team.MIL:
                    if (year >= PilotsMoveToMilwaukee)
                        nickname = "Brewers";
                    else if (year >= PilotsInauguralYear)
                        nickname = "Pilots";
                    break;
                case Team.LAD:
                    if (year >= RobinsBecomeDodgers)
                        nickname = "Dodgers";
                    else if (year >= SuperbasBecomeRobins)
                        nickname = "Robins";
                    else if (year >= BridegroomsBecomeSuperbas)
                        nickname = "Superbas";
                    else if (year >= BridegroomsInauguralYear)
                        nickname = "Bridegrooms";
                    break;
                case Team.SD:
                    if (year >= PadresInauguralYear)
                        nickname = "Padres";
                    break;
                case Team.SF:
                    if (year >= GothamsBecomeGiants)
                        nickname = "Giants";
                    else if (year >= GothamsInauguralYear)
                        nickname = "Gothams";
                    break;
                case Team.ARI:
                    if (year >= DiamondbacksInauguralYear)
                        nickname = "Diamondbacks";
                    break;
                case Team.COL:
                    if (year >= RockiesInauguralYear)
                        nickname = "Rockies";
                    break;
                // Orioles for 1901–1902 and Highlanders for 1903–1912, before "Yankees" from 1913.
                case Team.NYY:
                    if (year >= HighlandersBecomeYankees)
                        nickname = "Yankees";
                    else if (year >= OriolesIMoveToNewYork)
                        nickname = "Highlanders";
                    else if (year >= OriolesIInauguralYear)
                        nickname = "Orioles";
                    break;
                case Team.TOR:
                    if (year >= BlueJaysInauguralYear)
                        nickname = "Blue Jays";
                    break;
                case Team.BOS:
                    if (year >= AmericansBecomeRedSox)
                        nickname = "Red Sox";
                    else if (year >= AmericansInauguralYear)
                        nickname = "Americans";
                    break;
                // Three names for the franchise now coded BAL: "Brewers I" for 1901, "Browns" for
                // 1902–1953 and "Orioles" from 1954.
                case Team.BAL:
                    if (year >= ALBrownsMoveToBaltimore)
                        nickname = "Orioles";
                    else if (year >= BrewersIMoveToStLouis)
                        nickname = "Browns";
                    else if (year >= BrewersIInauguralYear)
                        nickname = "Brewers I";
                    break;
                case Team.TB:
                    if (year >= DevilRaysBecomeRays)
                        nickname = "Rays";
                    else if (year >= DevilRaysInauguralYear)
                        nickname = "Devil Rays";
                    break;
                case Team.CHW:
                    if (year >= BrewersIInauguralYear)
                        nickname = "White Sox";
                    break;
                case Team.DET:
                    if (year >= TigersInauguralYear)
                        nickname = "Tigers";
                    break;
                case Team.MIN:
                    if (year >= SenatorsIMoveToMinnesota)
                        nickname = "Twins";
                    else if (year >= SenatorsIInauguralYear)
                        nickname = "Senators";
                    break;
                case Team.KC:
                    if (year >= RoyalsInauguralYear)
                        nickname = "Royals";
                    break;
                // Four names: "Blues" 1901, "Broncos" 1902, "Naps" 1903–1914, "Indians" from 1915.
                // The 1901 test uses BrewersIInauguralYear, which has the same value as
                // BluesInauguralYear.
                case Team.CLE:
                    if (year >= NapsBecomeIndians)
                        nickname = "Indians";
                    else if (year >= BroncosBecomeNaps)
                        nickname = "Naps";
                    else if (year >= BluesBecomeBroncos)
                        nickname = "Broncos";
                    else if (year >= BrewersIInauguralYear)
                        nickname = "Blues";
                    break;
                case Team.LAA:
                    if (year >= AngelsInauguralYear)
                        nickname = "Angels";
                    break;
                case Team.SEA:
                    if (year >= MarinersInauguralYear)
                        nickname = "Mariners";
                    break;
                // One nickname for all three cities, from 1901; CityName supplies the
                // Philadelphia, Kansas City or Oakland part.
                case Team.OAK:
                    if (year >= AthleticsInauguralYear)
                        nickname = "Athletics";
                    break;
                // The earlier span returns "Senators II", keeping it apart from Team.MIN's
                // "Senators".
                case Team.TEX:
                    if (year >= SenatorsIIMoveToTexas)
                        nickname = "Rangers";
                    else if (year >= SenatorsIIInauguralYear)
                        nickname = "Senators II";
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }
            Debug.Assert(nickname != null);
            return nickname;
        }

        /// <summary>
        /// Returns spelled-out city name of team parameter at end of year
        /// </summary>
        /// <param name="team">Code for MLB team</param>
        /// <param name="year">Year</param>
        /// <returns>Valid City Name</returns>
        public static string CityName(Team team, int year)
        {
            Debug.Assert(Enum.IsDefined(typeof(Team), team));

            // Uses the same newest-first pattern as TeamNickname. Many franchises need one test
            // plus a ternary because the city changed less often than the name. Some results are
            // states or regions rather than cities, such as "Florida", "Minnesota", "Texas",
            // "Arizona" or "Tampa Bay". As in TeamNickname, a year before the franchise began
            // leaves null.
            string cityName = null;
            switch (team)
            {
                case Team.NYM:   // Always New York
                    if (year >= MetsInauguralYear)
                        cityName = "New York";
                    break;
                case Team.WSH:
                    if (year >= ExposInauguralYear)
                        cityName = year >= ExposMoveToWashington ? "Washington" : "Montreal";
                    break;
                case Team.PHI:
                    if (year >= QuakersInauguralYear)
                        cityName = "Philadelphia";
                    break;
                case Team.MIA:
                    if (year >= MarlinsInauguralYear)
                        cityName = year >= MarlinsMoveToMiami ? "Miami" : "Florida";
                    break;
                case Team.ATL:
                    if (year >= NationalLeagueInauguralYear)
                        cityName = year >= BravesMoveToAtlanta ? "Atlanta" : year >= BravesMoveToMilwaukee ? "Milwaukee" : "Boston";

                    break;
                case Team.HOU:                                   // Colt .45's included
                    if (year >= Colt45sInauguralYear)
                        cityName = "Houston";
                    break;
                case Team.PIT:                                   // Alleghenys included
                    if (year >= AlleghenysInauguralYear)
                        cityName = "Pittsburgh";
                    break;
                case Team.CIN:
                    if (year >= RedsInauguralYear)
                        cityName = "Cincinnati";
                    break;
                case Team.STL:                                   // Browns, Perfectos included
                    if (year >= NLBrownsInauguralYear)
                        cityName = "St. Louis";
                    break;
                case Team.CHC:
                    if (year >= NationalLeagueInauguralYear)
                        cityName = "Chicago";
                    break;
                case Team.MIL:       // Seattle Pilots included
                    if (year >= PilotsInauguralYear)
                        cityName = year >= PilotsMoveToMilwaukee ? "Milwaukee" : "Seattle";
                    break;
                case Team.LAD:
                    if (year >= BridegroomsInauguralYear)
                        cityName = year >= DodgersMoveToLosAngeles ? "Los Angeles" : "Brooklyn";
                    break;
                case Team.SD:
                    if (year >= PadresInauguralYear)
                        cityName = "San Diego";
                    break;
                case Team.SF:
                    if (year >= GothamsInauguralYear)
                        cityName = year >= GiantsMoveToSanFrancisco ? "San Francisco" : "New York";
                    break;
                case Team.ARI:
                    if (year >= DiamondbacksInauguralYear)
                        cityName = "Arizona";
                    break;
                case Team.COL:
                    if (year >= RockiesInauguralYear)
                        cityName = "Colorado";
                    break;
                case Team.NYY:   // Highlanders
                    if (year >= OriolesIMoveToNewYork)
                        cityName = "New York";
                    else if (year >= OriolesIInauguralYear)
                        cityName = "Baltimore";
                    break;
                case Team.TOR:                                   // Blue Jays
                    if (year >= BlueJaysInauguralYear)
                        cityName = "Toronto";
                    break;
                case Team.BOS:
                    if (year >= AmericansInauguralYear)
                        cityName = "Boston";
                    break;
                case Team.BAL:                                    // Browns, Brewers I and Orioles
                    // Years for the three cities: 1901 "Milwaukee", 1902–1953 "St. Louis", 1954 on
                    // "Baltimore".
                    if (year >= ALBrownsMoveToBaltimore)
                        cityName = "Baltimore";
                    else if (year >= BrewersIMoveToStLouis)
                        cityName = "St. Louis";
                    else if (year >= BrewersIInauguralYear)
                        cityName = "Milwaukee";
                    break;
                case Team.TB:
                    if (year >= DevilRaysInauguralYear)
                        cityName = "Tampa Bay";
                    break;
                case Team.CHW:
                    if (year >= BrewersIInauguralYear)
                        cityName = "Chicago";
                    break;
                case Team.DET:
                    if (year >= TigersInauguralYear)
                        cityName = "Detroit";
                    break;
                case Team.MIN:   // Senators I
                    if (year >= SenatorsIMoveToMinnesota)
                        cityName = "Minnesota";
                    else if(year >= SenatorsIInauguralYear)
                        cityName = "Washington";
                    break;
                case Team.KC:
                    if (year >= RoyalsInauguralYear)
                        cityName = "Kansas City";
                    break;
                case Team.CLE:
                    if (year >= BrewersIInauguralYear)
                        cityName = "Cleveland";
                    break;
                // Four ranges, with "Los Angeles" both first (1961–1964) and last (2005 on).
                // 1965–1996 gives "California" and 1997–2004 "Anaheim"; the newest test is checked
                // first so 2010 does not stop at the Anaheim branch.
                case Team.LAA:
                    if (year >= AngelsMoveBackToLosAngeles)
                        cityName = "Los Angeles";
                    else if (year >= AngelsMoveToAnaheim)
                        cityName = "Anaheim";
                    else if (year >= AngelsMoveToCalifornia)
                        cityName = "California";
                    else if (year >= AngelsInauguralYear)
                        cityName = "Los Angeles";
                    break;
                case Team.SEA:
                    if (year >= MarinersInauguralYear)
                        cityName = "Seattle";
                    break;
                case Team.OAK:                                    // Philadelphia and KC
                    if (year >= AthleticsInauguralYear)
                        cityName = year >= AthleticsMoveToOakland ? "Oakland" : (year >= AthleticsMoveToKansasCity ? "Kansas City" : "Philadelphia");
                    break;
                case Team.TEX:                                    // Senators II
                    if (year >= SenatorsIIInauguralYear)
                        cityName = year >= SenatorsIIMoveToTexas ? "Texas" : "Washington";
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }
            // Null here means the year came before the franchise's first season, since every
            // defined Team has a case.
            Debug.Assert(cityName != null);
            return cityName;
        }

        /// <summary>
        /// Joins CityName and TeamNickname for the same year with one space. Team.ATL with 1880
        /// gives "Boston NL Team", Team.BAL with 1920 gives "St. Louis Browns" and Team.MIL with
        /// 1969 gives "Seattle Pilots". If both parts are null, C# concatenation treats null as
        /// empty and the result is a single space, after the inner asserts.
        /// </summary>
        public static string FullTeamName(Team team, int year)
        {
            Debug.Assert(Enum.IsDefined(typeof(Team), team));
            return CityName(team, year) + " " + TeamNickname(team, year);
        }

        /// <summary>
        /// Resolves the text through GetTeamCode, then looks up that franchise's nickname for the
        /// same year. "bridegrooms" with 1895 gives Team.LAD and then "Bridegrooms", while
        /// "brooklyn" with 1920 gives Team.LAD and then "Robins". Unresolvable text becomes
        /// InvalidTeam, which the inner overload's assert rejects.
        /// </summary>
        public static string TeamNickname(string team, int year)
        {
            Debug.Assert(team != null);
            return TeamNickname(GetTeamCode(team, year), year);
        }

        #endregion

        #region Division-related functions

        /// <summary>
        /// Returns name of Division value given as argument
        /// </summary>
        /// <param name="division">Code for division</param>
        /// <returns>Valid DivisionName</returns>
        public static string DivisionName(Division division)
        {
            Debug.Assert(Enum.IsDefined(typeof(Division), division));

            // Short labels of the form league plus region. FullDivisionName extends these strings,
            // so changing them changes its output too.
            string divisionName = null;
            switch (division)
            {
                case Division.NLE:
                    divisionName = "NL East";
                    break;
                case Division.NLC:
                    divisionName = "NL Central";
                    break;
                case Division.NLW:
                    divisionName = "NL West";
                    break;
                case Division.ALE:
                    divisionName = "AL East";
                    break;
                case Division.ALC:
                    divisionName = "AL Central";
                    break;
                case Division.ALW:
                    divisionName = "AL West";
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }
            Debug.Assert(divisionName != null);
            return divisionName;
        }

        /// <summary>
        /// Return fully-spelled division name
        /// </summary>
        /// <param name="division">Division</param>
        /// <returns>Valid FullDivisionName</returns>
        public static string FullDivisionName(Division division)
        {
            Debug.Assert(Enum.IsDefined(typeof(Division), division));

            // Starts from the short name and appends "ern" only for East and West, then "
            // Division" for all. "NL East" becomes "NL Eastern Division" and "AL Central" becomes
            // "AL Central Division".
            StringBuilder divisionName = new StringBuilder(DivisionName(division));
            // The two Central values match no case and so skip the suffix; the switch needs no
            // default for them.
            switch (division)
            {
                case Division.NLE:
                case Division.NLW:
                case Division.ALE:
                case Division.ALW:
                    divisionName.Append("ern");
                    break;
            }
            divisionName.Append(" Division");

            return divisionName.ToString();
        }

        /// <summary>
        /// Returnes division that given MLB team was in at conclusion of given year
        /// </summary>
        /// <param name="team">MLB team</param>
        /// <param name="year">Year with divisional play</param>
        /// <returns>Valid Division</returns>
        public static Division ToDivision(Team team, int year)
        {
            Debug.Assert(Enum.IsDefined(typeof(Team), team));
            // Divisional play begins in 1969. In release builds an earlier year still runs through
            // the switch, and franchises whose own threshold it passes get a division anyway.
            Debug.Assert(year >= BeginningOfDivisionalPlay);

            // Most franchises change division at most once, at DivisionRealignmentYear, tested as
            // year < 1994 for the older division. Team.CIN with 1990 gives NLW and with 1994 NLC.
            // Team.HOU chains three ranges: NLW before 1994, NLC for 1994–2012 and ALW from 2013.
            Division division = InvalidDivision;
            switch (team)
            {
                case Team.NYM:
                    if (year >= MetsInauguralYear)
                        division = Division.NLE;
                    break;
                case Team.WSH:
                    if (year >= ExposInauguralYear)
                        division = Division.NLE;
                    break;
                case Team.PHI:
                    if (year >= QuakersInauguralYear)
                        division = Division.NLE;
                    break;
                case Team.MIA:
                    if (year >= RockiesInauguralYear)
                        division = Division.NLE;
                    break;
                case Team.ATL:
                    if (year >= NationalLeagueInauguralYear)
                        division = year < DivisionRealignmentYear ? Division.NLW : Division.NLE;
                    break;
                case Team.HOU:
                    if (year >= Colt45sInauguralYear)
                        division = year < DivisionRealignmentYear ? Division.NLW : year < AstrosMoveToAmericanLeague ? Division.NLC : Division.ALW;
                    break;
                case Team.CIN:
                    if (year >= RedsInauguralYear)
                        division = year < DivisionRealignmentYear ? Division.NLW : Division.NLC;
                    break;
                case Team.PIT:
                    if (year >= AlleghenysInauguralYear)
                        division = year < DivisionRealignmentYear ? Division.NLE : Division.NLC;
                    break;
                case Team.STL:
                    if (year >= NLBrownsInauguralYear)
                        division = year < DivisionRealignmentYear ? Division.NLE : Division.NLC;
                    break;
                case Team.CHC:
                    if (year >= NationalLeagueInauguralYear)
                        division = year < DivisionRealignmentYear ? Division.NLE : Division.NLC;
                    break;
                case Team.MIL:
                    // Milwaukee's division goes AL West before 1972, AL East before 1994, then AL
                    // Central until the move to the NL in 1998, then NL Central.
                    if (year >= PilotsInauguralYear)
                        division = year < SenatorsIIMoveToTexas ? Division.ALW :
                                   year < DivisionRealignmentYear ? Division.ALE :
                                   year < BrewersIIMoveToNationalLeague ? Division.ALC : Division.NLC;
                    break;
                case Team.LAD:
                    if (year >= BridegroomsInauguralYear)
                        division = Division.NLW;
                    break;
                case Team.SF:
                    if (year >= GothamsInauguralYear)
                        division = Division.NLW;
                    break;
                case Team.SD:
                    if (year >= PadresInauguralYear)
                        division = Division.NLW;
                    break;
                case Team.ARI:
                    if (year >= DiamondbacksInauguralYear)
                        division = Division.NLW;
                    break;
                case Team.COL:
                    if (year >= RockiesInauguralYear)
                        division = Division.NLW;
                    break;
                case Team.NYY:
                    if (year >= OriolesIInauguralYear)
                        division = Division.ALE;
                    break;
                case Team.BOS:
                    if (year >= AmericansInauguralYear)
                        division = Division.ALE;
                    break;
                case Team.BAL:
                    if (year >= ALBrownsMoveToBaltimore)
                        division = Division.ALE;
                    break;
                case Team.TOR:
                    if (year >= BlueJaysInauguralYear)
                        division = Division.ALE;
                    break;
                case Team.TB:
                    if (year >= DevilRaysInauguralYear)
                        division = Division.ALE;
                    break;
                case Team.MIN:
                    if (year >= SenatorsIInauguralYear)
                        division = year < DivisionRealignmentYear ? Division.ALW : Division.ALC;
                    break;
                case Team.CHW:
                    if (year >= BrewersIInauguralYear)
                        division = year < DivisionRealignmentYear ? Division.ALW : Division.ALC;
                    break;
                case Team.KC:
                    if (year >= RoyalsInauguralYear)
                        division = year < DivisionRealignmentYear ? Division.ALW : Division.ALC;
                    break;
                case Team.DET:
                    if (year >= TigersInauguralYear)
                        division = year < BrewersIIMoveToNationalLeague ? Division.ALE : Division.ALC;
                    break;
                case Team.CLE:
                    if (year >= BrewersIInauguralYear)
                        division = year < DivisionRealignmentYear ? Division.ALE : Division.ALC;
                    break;
                case Team.LAA:
                    if (year >= AngelsInauguralYear)
                        division = Division.ALW;
                    break;
                case Team.SEA:
                    if (year >= MarinersInauguralYear)
                        division = Division.ALW;
                    break;
                case Team.OAK:
                    if (year >= AthleticsMoveToOakland)
                        division = Division.ALW;
                    break;
                case Team.TEX:
                    if (year >= SenatorsIIInauguralYear)
                        division = year >= SenatorsIIMoveToTexas ? Division.ALW : Division.ALE;
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }
            // Every Division value passes Enum.IsDefined, so this fails only when no case replaced
            // InvalidDivision. That happens when the year precedes the franchise's threshold or
            // the team is undefined.
            Debug.Assert(Enum.IsDefined(typeof(Division), division));
            return division;
        }

        #endregion

        #region League-related functions

        /// <summary>
        /// Spelled-out name for each League value. An undefined value asserts and, in release
        /// builds, returns null.
        /// </summary>
        public static string LeagueName(League league)
        {
            Debug.Assert(Enum.IsDefined(typeof(League), league));

            string leagueName = null;
            switch (league)
            {
                case League.NL:
                    leagueName = "National League";
                    break;
                case League.AL:
                    leagueName = "American League";
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }
            Debug.Assert(leagueName != null);
            return leagueName;
        }

        /// <summary>
        /// Reads the league from the division alone, so it needs no year. Each of the six Division
        /// values maps to exactly one League.
        /// </summary>
        public static League ToLeague(Division division)
        {
            Debug.Assert(Enum.IsDefined(typeof(Division), division));

            League league = InvalidLeague;
            switch (division)
            {
                case Division.NLE:
                case Division.NLC:
                case Division.NLW:
                    league = League.NL;
                    break;
                case Division.ALE:
                case Division.ALC:
                case Division.ALW:
                    league = League.AL;
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }
            Debug.Assert(league != InvalidLeague);
            return league;
        }

        /// <summary>
        /// Gives a fixed league per franchise except where it changed. Team.MIL is AL for 1969–1997
        /// and NL from 1998, and Team.HOU is NL for 1962–2012 and AL from 2013. It does not go
        /// through ToDivision, so it also answers for years before divisional play; Team.CHC with
        /// 1900 gives NL.
        /// </summary>
        public static League ToLeague(Team team, int year)
        {
            Debug.Assert(Enum.IsDefined(typeof(Team), team));

            League league = InvalidLeague;
            switch (team)
            {
                case Team.NYM:
                    if (year >= MetsInauguralYear)
                        league = League.NL;
                    break;
                case Team.WSH:
                    if (year >= ExposInauguralYear)
                        league = League.NL;
                    break;
                case Team.ATL:
                    if (year >= BostonNLTeamInauguralYear)
                        league = League.NL;
                    break;
                case Team.SF:
                    if (year >= GothamsInauguralYear)
                        league = League.NL;
                    break;
                case Team.PHI:
                    if (year >= QuakersInauguralYear)
                        league = League.NL;
                    break;
                case Team.CIN:
                    if (year >= RedsInauguralYear)
                        league = League.NL;
                    break;
                case Team.PIT:
                    if (year >= AlleghenysInauguralYear)
                        league = League.NL;
                    break;
                case Team.STL:
                    if (year >= NLBrownsInauguralYear)
                        league = League.NL;
                    break;
                case Team.CHC:
                    if (year >= NationalLeagueInauguralYear)
                        league = League.NL;
                    break;
                case Team.LAD:
                    if (year >= BridegroomsInauguralYear)
                        league = League.NL;
                    break;
                case Team.MIA:
                    if (year >= MarlinsInauguralYear)
                        league = League.NL;
                    break;
                case Team.SD:
                    if (year >= PadresInauguralYear)
                        league = League.NL;
                    break;
                case Team.ARI:
                    if (year >= DiamondbacksInauguralYear)
                        league = League.NL;
                    break;
                case Team.COL:
                    if (year >= RockiesInauguralYear)
                        league = League.NL;
                    break;
                case Team.OAK:
                    if (year >= AthleticsInauguralYear)
                        league = League.AL;
                    break;
                case Team.NYY:
                    if (year >= OriolesIInauguralYear)
                        league = League.AL;
                    break;
                case Team.BAL:
                    if (year >= BrewersIInauguralYear)
                        league = League.AL;
                    break;
                case Team.BOS:
                    if (year >= AmericansInauguralYear)
                        league = League.AL;
                    break;
                case Team.CLE:
                    if (year >= OriolesIInauguralYear)
                        league = League.AL;
                    break;
                case Team.DET:
                    if (year >= TigersInauguralYear)
                        league = League.AL;
                    break;
                case Team.MIN:
                    if (year >= SenatorsIInauguralYear)
                        league = League.AL;
                    break;
                case Team.CHW:
                    if (year >= BrewersIInauguralYear)
                        league = League.AL;
                    break;
                case Team.TOR:
                    if (year >= BlueJaysInauguralYear)
                        league = League.AL;
                    break;
                case Team.TB:
                    if (year >= DevilRaysInauguralYear)
                        league = League.AL;
                    break;
                case Team.KC:
                    if (year >= RoyalsInauguralYear)
                        league = League.AL;
                    break;
                case Team.LAA:
                    if (year >= AngelsInauguralYear)
                        league = League.AL;
                    break;
                case Team.SEA:
                    if (year >= MarinersInauguralYear)
                        league = League.AL;
                    break;
                case Team.TEX:
                    if (year >= AngelsInauguralYear)
                        league = League.AL;
                    break;
                case Team.MIL:
                    if (year >= PilotsInauguralYear)
                        league = year < BrewersIIMoveToNationalLeague ? League.AL : League.NL;
                    break;
                case Team.HOU:
                    if (year >= Colt45sInauguralYear)
                        league = year < AstrosMoveToAmericanLeague ? League.NL : League.AL;
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }
            // Fires when the year comes before the threshold used in the team's case, e.g.
            // Team.SEA with 1970.
            Debug.Assert(league != InvalidLeague);
            return league;
        }

        #endregion

        #region SeriesType-related functions

        /// <summary>
        /// Returns name of SeriesType value given as argument
        /// </summary>
        /// <param name="seriesType">ML phase of play</param>
        /// <returns>Valid SeriesTypeName</returns>
        public static string SeriesTypeName(SeriesType seriesType)
        {
            Debug.Assert(Enum.IsDefined(typeof(SeriesType), seriesType));

            // The cases are listed out of enum order, but each of the six values has its own case,
            // so the default is reached only for undefined input.
            string seriesTypeName = null;
            switch (seriesType)
            {
                case SeriesType.SpringTraining:
                    seriesTypeName = "Spring Training";
                    break;
                case SeriesType.RegularSeason:
                    seriesTypeName = "Regular Season";
                    break;
                case SeriesType.DivisonSeries:
                    seriesTypeName = "Division Series";
                    break;
                case SeriesType.LeagueSeries:
                    seriesTypeName = "League Championship Series";
                    break;
                case SeriesType.WildcardGame:
                    seriesTypeName = "Wild Card Game";
                    break;
                case SeriesType.WorldSeries:
                    seriesTypeName = "World Series";
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }
            Debug.Assert(seriesTypeName != null);
            return seriesTypeName;
        }

        #endregion

        #region Baseball Reference Utility Functions

        /// <summary>
        /// Converts a Baseball-Reference code to a Team. Three codes differ from the enum names.
        /// Other text is looked up in BaseballReference.BrTeamToMlbTeam, then tried as an enum name
        /// and then as a general name, so year-dependent names still need the year.
        /// </summary>
        public static Team FromBaseballReferenceTeamCode(string brCode, int year)
        {
            Debug.Assert(brCode != null);
            Team team = InvalidTeam;
            // Only this switch compares lowercased text. Enum.IsDefined with a string name is
            // case-sensitive, so "HOU" parses as Team.HOU while "hou" skips that step and reaches
            // GetTeamCode. There it resolves only for 1962 on.
            switch (brCode.ToLower())
            {
                // These three codes are resolved before any other step and ignore the year.
                case "sfg":
                    team = Team.SF;
                    break;
                case "wsn":
                    team = Team.WSH;
                    break;
                case "tbd":
                    team = Team.TB;
                    break;
                default:
                    // first, the table of Baseball-Reference codes...
                    if (BaseballReference.BrTeamToMlbTeam.ContainsKey(brCode))
                        team = BaseballReference.BrTeamToMlbTeam[brCode];
                    // ... then, try parsing it as a Team code...
                    else if (Enum.IsDefined(typeof(Team), brCode))
                        team = (Team)Enum.Parse(typeof(Team), brCode);
                    else
                        // ... if not, parse it as a team name or abbreviation
                        team = GetTeamCode(brCode, year);
                    break;
            }
            // Reached as InvalidTeam only when every step failed. The GetTeamCode fallback has its
            // own asserts that fire first.
            Debug.Assert(team != InvalidTeam);
            return team;
        }

        #endregion

        #region Standings and Elimination Numbers

        /// <summary>
        /// Downloads the standings page (by default the current address; a caller may give a copy
        /// of it), pulls out the AL West table, and returns it as a standalone HTML table. Houston
        /// is shown in bold, and an E# column is added from September on.
        /// </summary>
        public static string GetStandingsHtml(string url = "https://www.cbssports.com/mlb/standings/regular/")
        {
            // These are static, process-wide settings, so they stay in effect for connections made
            // after this call as well. Both are set before the page is requested.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            var standingsHtml = Http.ReadFile(url);
            // Keys are team labels as they appear in the page, compared case-insensitively. The
            // row builder indexes this dictionary directly, so every label found in the table must
            // be a key here or KeyNotFoundException is thrown. Two spellings of the Angels label
            // map to the same link.
            var teamLinks = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                { {"Houston", "http://astros.com"},
                {"Seattle", "http://mariners.com"},
                {"LA Angels", "http://angels.com"},
                {"L.A. Angels", "http://angels.com"},
                {"Oakland", "http://athletics.com"},
                {"Texas", "http://texasrangers.com"}
            };

            // Swaps a page label for the display text shown in the table. This dictionary uses the
            // default case-sensitive comparer, and labels not listed are shown as they are.
            var cityAliases = new Dictionary<string, string>()
            {
                {"L.A. Angels", "Anaheim"},
                {"Texas", "Arlington"},
            };

            // The third occurrence of the team link path marks the wanted table. Each search
            // starts one character past the previous hit, and the check below rejects the page
            // when the last search returns -1.
            int i = standingsHtml.IndexOf("/mlb/teams/HOU/houston-astros");
            i = standingsHtml.IndexOf("/mlb/teams/HOU/houston-astros", i + 1);
            i = standingsHtml.IndexOf("/mlb/teams/HOU/houston-astros", i + 1);
            if (i == -1)
            {
                throw new Exception("Required information not found in standings HTML");
            }

            // Backs up to the end of the last header cell before the anchor, then cuts to the next
            // closing table tag. That leaves just the body rows of the table containing the
            // anchor.
            i = standingsHtml.LastIndexOf("</th>", i) + "</th>".Length;
            int j = standingsHtml.IndexOf("</table>", i);
            standingsHtml = standingsHtml.Substring(i, j - i);
            standingsHtml = Utils.StripPartialHtmlTag(standingsHtml, "span");
            standingsHtml = Utils.StripPartialHtmlTag(standingsHtml, "/span");
            standingsHtml = Utils.StripPartialHtmlTag(standingsHtml, "div");
            standingsHtml = Utils.StripPartialHtmlTag(standingsHtml, "/div");

            List<string> list = new List<string>();
            // row counts processed rows. Row 0 supplies astroW and astroL, the reference record
            // that the E# column of every row is computed from.
            int row = 0;
            int astroW = 0;
            int astroL = 0;

            // Loop through each row in the table (excluding header)
            for (i = 0; (i = standingsHtml.IndexOf("<tr", i + 1)) >= 0;)
            {
                // Each row is the text from its "<tr" up to the next "</tr>"; i keeps the row
                // start for the next outer search.
                j = standingsHtml.IndexOf("</tr>", i);
                var rowHtml = standingsHtml.Substring(i, j - i);

                // Get the team name
                int k = rowHtml.IndexOf("</a>");
                // The team label is the text of the second anchor in the row. k ends on that
                // anchor's closing tag, and m starts one past the last ">" before it.
                k = rowHtml.IndexOf("</a>", k + 1);
                int m = 1 + rowHtml.LastIndexOf(">", k);
                var teamname = rowHtml.Substring(m, k - m).Trim();
                // Houston is matched by exact label, and only that row is bolded. The same flag
                // bolds every stat cell in the row.
                var isAstros = teamname == "Houston";
                var displayTeamname = cityAliases.ContainsKey(teamname) ? cityAliases[teamname] : teamname;
                // strongOff holds the opening bold tag and strongOn the closing one; both are
                // empty for other teams.
                var strongOff = isAstros ? "<b>" : string.Empty;
                var strongOn = isAstros ? "</b>" : string.Empty;
                // The link comes from teamLinks under the page label, while the visible text may
                // be the alias from cityAliases.
                var cell = $"<td align=left><a href={teamLinks[teamname]} target=_blank>" + strongOff + displayTeamname + strongOn + "</a></td>";
                var cells = new List<string> { cell };

                // Gather the rest of the stats off the row
                var cellnum = 0;
                // cellnum numbers the stat cells after the name, starting at 0 for wins.
                var wins = 0;
                var losses = 0;
                // Scans each td cell after the team name. m moves to the next "<td ", then past
                // its ">", and k to the matching "</td>". m is set to k at the end of each pass,
                // so the next search begins after this cell.
                while ((m = rowHtml.IndexOf("<td ", m + 1)) >= 0)
                {
                    m = 1 + rowHtml.IndexOf(">", m);
                    k = rowHtml.IndexOf("</td>", m);
                    cell = rowHtml.Substring(m, k - m).Trim();
                    // Cell 0 is wins and cell 1 losses. int.Parse throws if either holds anything
                    // but an integer. Only row 0 copies them into the reference record.
                    if (cellnum == 0)
                    {
                        wins = int.Parse(cell);
                        if (row == 0)
                        {
                            astroW = wins;
                        }
                    }
                    else if (cellnum == 1)
                    {
                        losses = int.Parse(cell);
                        if (row == 0)
                        {
                            astroL = losses;
                        }
                    }
                    // Normalises display text. An em dash becomes the HTML dash entity, a trailing
                    // ".0" is dropped and halves become the half entity. "3.0" becomes "3", "0.5"
                    // or ".5" becomes the bare half entity, and "2.5" becomes "2" plus the entity.
                    // The ".0" test runs before the half tests, and the "0.5" case runs before the
                    // general ".5" case so no leading zero is kept.
                    if (cell == "—")
                    {
                        cell = "&ndash;";
                    }
                    else if (cell.EndsWith(".0"))
                    {
                        cell = cell.Substring(0, cell.Length - 2);
                    }
                    else if (cell == "0.5" || cell == ".5")
                    {
                        cell = "&frac12;";
                    }
                    else if (cell.EndsWith(".5"))
                    {
                        cell = cell.Substring(0, cell.Length - 2) + "&frac12;";
                    }
                    // Each stat cell is right-aligned, wrapped in bold for the Houston row.
                    cells.Add("<td align=right>" + (isAstros ? "<b>" : string.Empty) + cell + (isAstros ? "</b>" : string.Empty) + "</td>");
                    m = k;
                    cellnum++;
                }
                // Keeps the name cell plus the first 14 stat cells. That matches the 15 header
                // columns built below, Team through Strk, however many cells the page row had.
                cells = cells.Take(15).ToList();

                // The E# cell is added only when the local month is September or later. The header
                // uses the same test, so rows and header stay aligned.
                if (DateTime.Now.Month >= 9)
                {
                    // Compute elimination number
                    int gamesInSeason = (DateTime.Now.Year == 2020) ? 60 : MLB.GamesPerSeason;
                    // Passes the reference team's wins and this row's losses. With 162 games,
                    // astroW 90 and losses 70 give 162 + 1 − 160 = 3. In calendar year 2020 the
                    // season length passed is 60 instead of GamesPerSeason.
                    int eNumber = GetEliminationNumber(astroW, losses, gamesInSeason);
                    // A row whose record equals the reference record shows a dash, which includes
                    // row 0 itself. Otherwise a result of zero or less shows "E" and anything
                    // higher shows the number.
                    cell = (astroW == wins && astroL == losses) ? "&ndash;" : (eNumber <= 0) ? "E" : eNumber.ToString();
                    cells.Add("<td align=right>" + (isAstros ? "<b>" : string.Empty) + cell + (isAstros ? "</b>" : string.Empty) + "</td>");
                }
                // Cells are joined with no separator into one table row line.
                list.Add("<tr>" + Utils.Join(cells, "") + "</tr>");
                row++;
            }

            // The header is written after all rows are built, so the E# column test runs again
            // here.
            StringBuilder html = new StringBuilder();
            html.AppendLine("<center><font class=bold>AL West Standings</font>");
            html.AppendLine("<center>");
            html.AppendLine("<table cellpadding=1 cellspacing=3>");
            html.AppendLine("<tr align=right>");
            html.AppendLine("<th align=left class=st0>Team</th>");
            html.AppendLine("<th align=right class=st0>W</th>");
            html.AppendLine("<th align=right class=st0>L</th>");
            html.AppendLine("<th align=right class=st0>Pct</th>");
            html.AppendLine("<th align=right class=st0>GB</th>");
            html.AppendLine("<th align=right class=st0>RS</th>");
            html.AppendLine("<th align=right class=st0>RA</th>");
            html.AppendLine("<th align=right class=st0>Diff</th>");
            html.AppendLine("<th align=right class=st0>Home</th>");
            html.AppendLine("<th align=right class=st0>Road</th>");
            html.AppendLine("<th align=right class=st0>East</th>");
            html.AppendLine("<th align=right class=st0>Cent</th>");
            html.AppendLine("<th align=right class=st0>West</th>");
            html.AppendLine("<th align=right class=st0>L10</th>");
            html.AppendLine("<th align=right class=st0>Strk</th>");
            if (DateTime.Now.Month >= 9) {
                html.AppendLine("<th align=right class=st0>E#</th>");   // Will not be valid until September
            }
            html.AppendLine("</tr>");
            html.AppendLine("<font size=-1>");
            // Rows are joined with newlines between them inside the table body.
            html.AppendLine(Utils.Join(list, Environment.NewLine));
            html.AppendLine("</font>");
            html.AppendLine("</table>");
            html.AppendLine("</center>");

            return html.ToString();
        }

        /// <summary>
        /// Uses only the leader's Wins and the trailer's Losses. The season length falls back to
        /// the GamesPerSeason default.
        /// </summary>
        public static int GetEliminationNumber(Record leaderRecord, Record trailerRecord)
        {
            return GetEliminationNumber(leaderRecord.Wins, trailerRecord.Losses);
        }

        /// <param name="leaderWins">
        /// Division leader wins
        /// </param>
        /// <param name="trailerLosses">
        /// Chasing losses
        /// </param>
        /// <param name="gamesInSeason">
        /// Default 162
        /// </param>
        /// <returns>
        /// E-number
        /// </returns>
        public static int GetEliminationNumber(int leaderWins, int trailerLosses, int gamesInSeason = MLB.GamesPerSeason)
        {
            // One more than the season length, minus leader wins plus trailer losses. 162 + 1 −
            // (95 + 65) = 3, and the result can be zero or negative. GetStandingsHtml shows those
            // cases as "E".
            return gamesInSeason + 1 - (leaderWins + trailerLosses);
        }

        #endregion

        #region Miscellaneous constants

        /// <summary>
        /// Default season length for GetEliminationNumber and GetStandingsHtml. Because it is a
        /// const, its value is compiled into callers that rely on the optional parameter's default.
        /// </summary>
        public const int GamesPerSeason = 162;

        #endregion
    }
}

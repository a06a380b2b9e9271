/*
 * Parses a person's death details out of a Baseball-Reference bio page into a DeathInfo, and
 * returns null when the page has no death date. The date, the place of death and the burial text
 * are each searched for from the same start position, so their order on the page does not matter.
 * The burial city may take its last part from the place of death. Clone and CloneMe make shallow
 * member copies.
 */
using System;
using System.Linq;
using System.Text;

namespace MileTix
{
    public class DeathInfo
    {
        public DateTime DateOfDeath { get; set; }
        public string PlaceOfDeath { get; set; }
        public string CauseOfDeath { get; set; }
        public string BurialSite { get; set; }
        public string BurialCity { get; set; }
        
        /// <summary>
        /// Returns null when no data-death attribute follows startPos. Each of the three searches
        /// starts at startPos, not at the previous match. endPos ends up as the end reported by the
        /// last search that ran, which is the burial search on success.
        /// </summary>
        public static DeathInfo FromBaseballReferenceHtml(string html, int startPos, out int endPos)
        {
            System.Diagnostics.Debug.Assert(html != null);
            System.Diagnostics.Debug.Assert(startPos < html.Length);

            endPos = startPos;

            var dod = Utils.GetTextBetween(
                html,
                startPos,
                " data-death=\"",
                "\"",
                out endPos
                );

            if (dod == null)
            {
                return null;
            }

            var pod = Utils.GetTextBetween(
                html,
                startPos,
                "<span itemprop=\"deathPlace\">",
                "</span>",
                out endPos
                );

            if (pod != null)
            {
                // Non-breaking spaces become plain spaces before tags are stripped, and a leading
                // "in " is cut off, so "in Springfield, IL" becomes "Springfield, IL".
                pod = Utils.StripHtmlTags(pod.Replace("&nbsp;", " ").Trim());
                if (pod.StartsWith("in "))
                {
                    pod = pod.Substring(3);
                }
            }

            var buried = (
                "<strong><a href=\"/bio/#all_location-of-burial\">Buried</a>:</strong>"
                );
            var buriedEnd = ("</p>");
            string burialSite = null;
            string burialCity = null;
            var burial = Utils.GetTextBetween(html, startPos, buried, buriedEnd, out endPos);
            if (burial != null)
            {
                burial = burial.Replace("&nbsp;", " ").Replace("  ", " ").Trim();
                // The first comma-separated part is the burial site and the remaining parts form
                // the city.
                var parts = (from p in burial.Split(',') select p.Trim()).ToList();
                if (parts.Any())
                {
                    burialSite = parts.First();
                    if (parts.Count > 1)
                    {
                        // When the second and third parts repeat, the duplicate is dropped and the
                        // second part of the place of death is appended instead. For example, "Oak
                        // Hill, Springfield, Springfield" with place "Springfield, IL" gives site
                        // "Oak Hill" and city "Springfield, IL".
                        if (parts.Count > 2 && parts[1] == parts[2])
                        {
                            parts.RemoveAt(2);
                            if (pod != null && pod.Contains(","))
                            {
                                parts.Add(pod.Split(',')[1].Trim());
                            }
                        }

                        burialCity = Utils.Join(parts.Skip(1), ", ");
                    }
                }
            }

            DateTime dateOfDeath = Utils.Convert(dod, DateTime.MinValue);
            // The assertion expects the attribute to convert to a real date rather than come back
            // as the MinValue passed in as the second argument.
            System.Diagnostics.Debug.Assert(dateOfDeath != DateTime.MinValue);
            return new DeathInfo
            {
                DateOfDeath = dateOfDeath,
                PlaceOfDeath = pod,
                BurialSite = burialSite,
                BurialCity = burialCity
            };
        }

        public override string ToString()
        {
            // Prints the short date followed by the place, or by nothing when the place is null.
            return String.Format("{0:d} {1}", DateOfDeath, PlaceOfDeath ?? String.Empty);
        }

        /// <summary>
        /// MemberwiseClone gives a shallow copy. Every field here is a string or a DateTime, so the
        /// copy shares no mutable state with the source.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public DeathInfo CloneMe()
        {
            return (DeathInfo)Clone();
        }
    }
}

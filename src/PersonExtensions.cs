/*
 * Derives values from a Person's stored fields: player page and photo links from the identifiers,
 * hall-of-fame and death flags from whether those objects exist, age at death, and the set of name
 * spellings a search may meet. GetPossibleNames gathers every name with and without diacritics,
 * plus dotless variants of the common name. The Biography setter relies on ReplaceUnaccentendNames
 * to swap plain spellings for accented ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MileTix
{
    public partial class Person
    {
        public IEnumerable<string> PossibleNames
        {
            get
            {
                return GetPossibleNames();
            }
        }

        public string QuaviTorUrl
        {
            get
            {
                return GetQuaviTorPlayerUrl();
            }
        }

        public string BaseballReferenceUrl
        {
            get
            {
                return BaseballReference.GetPlayerPageUrl(BaseballReferenceId);
            }
        }

        public string RetrosheetUrl
        {
            get
            {
                // Null when there is no Retrosheet ID, since the URL builder asserts a non-empty
                // ID and uses its first character.
                return RetrosheetId == null ? null : Retrosheet.GetPlayerPageUrl(RetrosheetId);
            }
        }

        public string PhotoUrl
        {
            get
            {
                return GetQuaviTorPlayerPhotoUrl();
            }
        }

        public bool IsInHallOfFame
        {
            get
            {
                return !(HallOfFame == null);
            }
        }

        public bool IsDeceased
        {
            get
            {
                return !(DeathInfo == null);
            }
        }

        public int AgeAtDeath
        {
            get
            {
                // Returns 0 when either the birth data or the death data is missing.
                return (IsDeceased && BirthInfo != null && DeathInfo != null) ? 
                    Utils.Age(BirthInfo.DateOfBirth, DeathInfo.DateOfDeath) : 
                    0;
            }
        }

        /// <summary>
        /// A null QuaviTorId yields a link with an empty file name rather than null; the photo and
        /// internal links below do the same.
        /// </summary>
        public string GetQuaviTorPlayerUrl()
        {
            return
                String.Format(
                    "http://QuaviTor.com/players/{0}.html",
                    QuaviTorId ?? String.Empty
                    );
        }

        public string GetQuaviTorPlayerPhotoUrl()
        {
            return
                String.Format(
                    "http://QuaviTor.com/players/{0}.jpg",
                    QuaviTorId ?? String.Empty
                    );
        }

		public string GetQuaviTorPlayerInternalUrl()
		{
			return
				String.Format(
					"/players/{0}.html",
					QuaviTorId ?? String.Empty
					);
		}

		public IEnumerable<string> GetPossibleNames()
        {
            return GetPossibleNames(this);
        }

        /// <summary>
        /// CommonName must be non-null, since it is searched for '.'. Names are added in this
        /// order: common name, full name (skipped if blank), alternates, then the dot variants.
        /// Distinct keeps the first copy of each and runs lazily when the result is enumerated.
        /// </summary>
        public static IEnumerable<string> GetPossibleNames(Person person)
        {
            var names = new List<string>();
            names.AddRange(GetNamesWithAndWithoutDiacritics(person.CommonName));
            if (!String.IsNullOrWhiteSpace(person.FullName))
            {
                names.AddRange(GetNamesWithAndWithoutDiacritics(person.FullName));
            }
            if (person.AlternateNames != null)
            {
                person.AlternateNames.ForEach(
                    name => names.AddRange(GetNamesWithAndWithoutDiacritics(name))
                    );
            }

            // Adds two spellings for names with periods: "A.B. Cole" becomes "A B  Cole", which
            // collapses to "A B Cole", and also "AB Cole".
            if (person.CommonName.Contains('.'))
            {
                names.AddRange(
                    GetNamesWithAndWithoutDiacritics(Utils.RepeatReplace(person.CommonName.Replace(".", " "), "  ", " "))
                    );
                names.AddRange(
                    GetNamesWithAndWithoutDiacritics(Utils.RepeatReplace(person.CommonName.Replace(".", String.Empty), "  ", " "))
                    );
            }

            return names.Distinct();
        }

        /// <summary>
        /// Yields one entry when removing diacritics leaves the name unchanged, and two otherwise.
        /// </summary>
        static IEnumerable<string> GetNamesWithAndWithoutDiacritics(string name)
        {
            return
                new List<string>
                {
                    name,
                    Utils.RemoveDiacritics(name)
                }.Distinct();
        }

        /// <summary>
        /// Tries FullName, then FirstName, LastName and CommonName, each only if it carries
        /// diacritics. For example, LastName "Peña" turns "Pena homered" into "Peña homered". The
        /// assertion checks that only diacritics changed.
        /// </summary>
        string ReplaceUnaccentendNames(string text)
        {
            if (text != null)
            {
                var original = text;

                if (Utils.ContainsDiacritics(FullName))
                {
                    text = ReplaceUnaccentendNames(text, FullName);
                }
                if (Utils.ContainsDiacritics(FirstName))
                {
                    text = ReplaceUnaccentendNames(text, FirstName);
                }
                if (Utils.ContainsDiacritics(LastName))
                {
                    text = ReplaceUnaccentendNames(text, LastName);
                }
                if (Utils.ContainsDiacritics(CommonName))
                {
                    text = ReplaceUnaccentendNames(text, CommonName);
                }

                System.Diagnostics.Debug.Assert(Utils.RemoveDiacritics(original) == Utils.RemoveDiacritics(text));
            }

            return text;
        }

        /// <summary>
        /// Replaces every occurrence of the plain spelling with the accented one. The text is
        /// returned unchanged when it is null or when the plain spelling is absent.
        /// </summary>
        static string ReplaceUnaccentendNames(string text, string accentedName)
        {
            if (text != null)
            {
                var unaccentedName = Utils.RemoveDiacritics(accentedName);
                if (text.Contains(unaccentedName))
                {
                    text = text.Replace(unaccentedName, accentedName);
                }
            }

            return text;
        }

    }
}

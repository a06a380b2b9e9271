/*
 * Describes one family link to a named person and converts relationship values to and from text.
 * ParseRelationship accepts enum names in any case, text joined with '&' (keeping only the first
 * part) and spelled-out forms such as "son-in-law" or "great uncle". FormatRelationship turns a
 * value back into display words, and GetOppositeRelationship gives the reverse link, so a Son
 * entry on one side pairs with a Father entry on the other. ToString and ToHtml both build
 * "<relationship> of <name>" from FormatRelationship.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace MileTix
{
    public class Relative
    {
        public string Name { get; set; }
        public Relationship Relationship { get; set; }
        public string Url { get; set; }

        /// <summary>
        /// For Relationship.Uncle and Name "X" this gives "Uncle of X".
        /// </summary>
        public override string ToString() {
            return string.Format("{0} of {1}", FormatRelationship(this.Relationship), Name);
        }

        /// <summary>
        /// Same wording as ToString, with Name as the link text and Url as the href.
        /// </summary>
        public string ToHtml() {
            return string.Format("{0} of <a href={1}>{2}</a>", FormatRelationship(this.Relationship), Url, Name);
        }

        /// <summary>
        /// Ten values print as their enum names; compound values get hyphens or spaces, so
        /// BrotherInLaw becomes "Brother-in-law" and GreatUncle "Great Uncle". A value with no case
        /// asserts in debug builds and yields "Unknown".
        /// </summary>
        public static string FormatRelationship(Relationship relationship) {
            Debug.Assert(Enum.IsDefined(typeof(Relationship), relationship));
            var relationshipFormatted = "Unknown";
            switch (relationship) {
                case Relationship.Son:
                case Relationship.Grandson:
                case Relationship.Stepson:
                case Relationship.Father:
                case Relationship.Stepfather:
                case Relationship.Grandfather:
                case Relationship.Brother:
                case Relationship.Uncle:
                case Relationship.Nephew:
                case Relationship.Cousin:
                    relationshipFormatted = relationship.ToString();
                    break;
                case Relationship.FatherInLaw:
                    relationshipFormatted = "Father-in-law";
                    break;
                case Relationship.BrotherInLaw:
                    relationshipFormatted = "Brother-in-law";
                    break;
                case Relationship.SonInLaw:
                    relationshipFormatted = "Son-in-law";
                    break;
                case Relationship.GreatGrandson:
                    relationshipFormatted = "Great Grandson";
                    break;
                case Relationship.GreatGrandfather:
                    relationshipFormatted = "Great Grandfather";
                    break;
                case Relationship.GreatUncle:
                    relationshipFormatted = "Great Uncle";
                    break;
                case Relationship.GreatNephew:
                    relationshipFormatted = "Great Nephew";
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }
            Debug.Assert(relationshipFormatted != null);
            return relationshipFormatted;
        }

        public static Relationship ParseRelationship(string text) {
            Debug.Assert(text != null);
            // -1 marks "not recognised"; it is not a defined value, so the final assert catches
            // any input that no branch matched.
            var relationship = (Relationship)(-1);
            // Case-insensitive match on enum names, so "son" and "SON" both give Son; compound
            // names only match here when written without spaces, as in "GreatUncle".
            var result = Enum.TryParse(text, true, out relationship);
            if (!result) {
                // TryParse set 0 on failure; put the sentinel back.
                relationship = (Relationship)(-1);
                // try partial text
                if (text.Contains("&")) {
                    // Keeps only the part before the first '&': "Brother & Cousin" becomes
                    // "Brother".
                    var texts = text.Split(new[] { '&' });
                    text = texts[0].Trim();
                }
                // IsDefined with a string is case-sensitive, so this branch takes only an exact
                // enum name left after the split; any other spelling goes to the switch.
                if (Enum.IsDefined(typeof(Relationship), text)) {
                    relationship = (Relationship)Enum.Parse(typeof(Relationship), text, true);
                }
                else {
                    // Covers lower-case spellings with spaces or hyphens, such as "brother-in-law"
                    // left after splitting "Brother-in-law & Uncle"; unmatched text keeps the -1
                    // marker.
                    switch (text.Trim().ToLower()) {
                        case "son": relationship = Relationship.Son; break;
                        case "grandson": relationship = Relationship.Grandson; break;
                        case "greatgrandson":
                        case "great grandson": relationship = Relationship.GreatGrandson; break;
                        case "son-in-law":
                        case "son in law": relationship = Relationship.SonInLaw; break;
                        case "father": relationship = Relationship.Father; break;
                        case "father-in-law":
                        case "father in law": relationship = Relationship.FatherInLaw; break;
                        case "grandfather": relationship = Relationship.Grandfather; break;
                        case "greatgrandfather":
                        case "great grandfather": relationship = Relationship.GreatGrandfather; break;
                        case "brother": relationship = Relationship.Brother; break;
                        case "brother-in-law":
                        case "brother in law": relationship = Relationship.BrotherInLaw; break;
                        case "uncle": relationship = Relationship.Uncle; break;
                        case "greatuncle":
                        case "great uncle": relationship = Relationship.GreatUncle; break;
                        case "nephew": relationship = Relationship.Nephew; break;
                        case "greatnephew":
                        case "great nephew": relationship = Relationship.GreatNephew; break;
                        case "cousin": relationship = Relationship.Cousin; break;
                        case "stepson": relationship = Relationship.Stepson; break;
                        case "stepfather": relationship = Relationship.Stepfather; break;
                        default:
                            Debug.Assert(false);
                            break;
                    }
                }
            }
            Debug.Assert(Enum.IsDefined(typeof(Relationship), relationship));
            return relationship;
        }

        /// <summary>
        /// Pairs map to each other (Son and Father, Uncle and Nephew, SonInLaw and FatherInLaw and
        /// so on), so applying this twice returns the input, while Brother, BrotherInLaw and Cousin
        /// map to themselves. A value with no case returns -1 after a debug assert.
        /// </summary>
        public static Relationship GetOppositeRelationship(Relationship relationship) {
            var inverseRelationship = (Relationship)(-1);
            switch (relationship) {
                case Relationship.Son:
                    inverseRelationship = Relationship.Father;
                    break;
                case Relationship.Grandson:
                    inverseRelationship = Relationship.Grandfather;
                    break;
                case Relationship.Stepson:
                    inverseRelationship = Relationship.Stepfather;
                    break;
                case Relationship.Father:
                    inverseRelationship = Relationship.Son;
                    break;
                case Relationship.Stepfather:
                    inverseRelationship = Relationship.Stepson;
                    break;
                case Relationship.Grandfather:
                    inverseRelationship = Relationship.Grandson;
                    break;
                case Relationship.Brother:
                case Relationship.BrotherInLaw:
                case Relationship.Cousin:
                    inverseRelationship = relationship;
                    break;
                case Relationship.Uncle:
                    inverseRelationship = Relationship.Nephew;
                    break;
                case Relationship.Nephew:
                    inverseRelationship = Relationship.Uncle;
                    break;
                case Relationship.FatherInLaw:
                    inverseRelationship = Relationship.SonInLaw;
                    break;
                case Relationship.SonInLaw:
                    inverseRelationship = Relationship.FatherInLaw;
                    break;
                case Relationship.GreatGrandson:
                    inverseRelationship = Relationship.GreatGrandfather;
                    break;
                case Relationship.GreatGrandfather:
                    inverseRelationship = Relationship.GreatGrandson;
                    break;
                case Relationship.GreatUncle:
                    inverseRelationship = Relationship.GreatNephew;
                    break;
                case Relationship.GreatNephew:
                    inverseRelationship = Relationship.GreatUncle;
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }
            return inverseRelationship;
        }

        /// <summary>
        /// Shallow copy; every property is a string or an enum, so the copy shares no mutable state
        /// with the original.
        /// </summary>
        public object Clone() {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Typed wrapper over Clone for callers that need a Relative rather than an object.
        /// </summary>
        public Relative CloneMe() {
            return (Relative)Clone();
        }
    }
}

/*
 * Holds the biographical and cross-reference data for one person as settable properties. Computed
 * links, name variants and the biography's accent handling live in the other part of this partial
 * class. Setting Biography runs the text through the accent restorer, which reads the name
 * properties, so those need to be set before the biography.
 */
using System;
using System.Collections.Generic;

namespace MileTix
{
    [Serializable]
    public partial class Person
    {
		public enum Handedness
		{
			Unknown = 0,
			Left = 1,
			Right = 2,
			Both = 3
		}
        /// <summary>
        /// A sentinel outside the four defined Handedness values, and distinct from Unknown (0).
        /// </summary>
        public const Handedness InvalidHandedness = (Handedness)(-1);

        public string CommonName { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public List<string> Nicknames { get; set; }
        public int HeightInInches { get; set; }
        public int WeightInPounds { get; set; }
        public TwitterInfo TwitterInfo { get; set; }
        public BirthInfo BirthInfo { get; set; }
        public DeathInfo DeathInfo { get; set; }
        public List<string> HighSchools { get; set; }
        public List<string> Colleges { get; set; }
		public string BaseballReferenceId { get; set; }
		public string QuaviTorId { get; set; }
		public string RetrosheetId { get; set; }
        public string SabrBioUrl { get; set; }
        public HallOfFame HallOfFame { get; set; }
        public string BaseballAlmanacUrl { get; set; }
        public string CnnSiUrl { get; set; }
        public string EspnUrl { get; set; }
        public string BaseballCubeUrl { get; set; }
        public string WhatIfSportsUrl { get; set; }
        public string WikipediaUrl { get; set; }
        public string FoundationUrl { get; set; }
        public string FoundationName { get; set; }
        public List<Relative> Relatives { get; set; }
        public string Pronunciation { get; set; }

        /// <summary>
        /// Holds the biography after any unaccented spellings of the accented names have been
        /// replaced with the accented forms.
        /// </summary>
        string biography;
        /// <summary>
        /// Only names already set when this is assigned are used for restoring accents, so
        /// assigning it before FullName, FirstName, LastName or CommonName leaves those spellings
        /// as given.
        /// </summary>
        public string Biography 
        { 
            get 
            { 
                return biography; 
            } 
            set 
            { 
                biography = ReplaceUnaccentendNames(value); 
            } 
        }

        public List<string> AlternateNames { get; set; }
        public List<string> Photos { get; set; }
        public List<TradingCard> TradingCards { get; set; }
        public string Greatest21DaysUrl { get; set; }
        public string DeadballEraUrl { get; set; }
    }
}

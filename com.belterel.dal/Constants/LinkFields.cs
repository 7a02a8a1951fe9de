/*
 * Holds three fixed Guid identifiers for link fields, parsed once when the class is first used and
 * never changed afterwards.
 */
using System;

namespace com.belterel.dal.Constants {
    
    public static class LinkFields {
        /// <summary>
        /// Adressbezug
        /// </summary>
        public static readonly Guid AddressLink = Guid.Parse("6D3A4E0D-AA47-4A3A-B519-951594B82EB0");
        /// <summary>
        /// Immobilienbezug
        /// </summary>
        public static readonly Guid EstateLink = Guid.Parse("FF7A3CCD-45B6-4937-A9C3-022DB3163DE6");
        /// <summary>
        /// Projektbezug
        /// </summary>
        public static readonly Guid ProjectLink = Guid.Parse("73C5BA23-30FC-4BCD-ABF6-30376B66FE4E");
    }
}

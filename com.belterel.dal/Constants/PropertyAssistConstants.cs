/*
 * Holds seventeen fixed Guid identifiers, each parsed once when the class is first used; static
 * readonly keeps them from being reassigned. A malformed literal would make that first use fail
 * with a TypeInitializationException.
 */
using System;

namespace com.belterel.dal.Constants
{
    public static class PropertyAssistConstants
    {
        /// <summary>
        /// Seven categories come in a Miete and a Kauf variant; Grundstück pairs Pacht with Kauf,
        /// and Investment_DSN has no counterpart.
        /// </summary>
        public static readonly Guid Wohnung_Miete_DSN = Guid.Parse("7889567F-16D1-4299-ADCE-05237BDDAE64");
        public static readonly Guid Wohnung_Kauf_DSN = Guid.Parse("9AB30EBD-096C-492E-88E3-D4F779518E91");
        public static readonly Guid Häuser_Miete_DSN = Guid.Parse("760AC559-F53A-4A3A-B958-4F5272C3CC4D");
        public static readonly Guid Häuser_Kauf_DSN = Guid.Parse("DA42D4E4-D160-44A1-A69E-246A39095EFE");
        public static readonly Guid Grundstück_Pacht_DSN = Guid.Parse("38E26EA6-0DF7-44E6-8A4F-347CC0649A36");
        public static readonly Guid Grundstück_Kauf_DSN = Guid.Parse("479CF1DE-F316-4CAD-88AA-8D34B207E7E0");
        public static readonly Guid Investment_DSN = Guid.Parse("2F70B9A2-0A32-45E9-8089-7122F89EF678");
        public static readonly Guid Läden_Handel_Miete_DSN = Guid.Parse("5F561A8B-10F2-41F0-A843-B8283FA7DEE5");
        public static readonly Guid Läden_Handel_Kauf_DSN = Guid.Parse("3DCF5C81-5E26-4626-AE27-642A5B1C0764");
        public static readonly Guid Büro_Praxis_Miete_DSN = Guid.Parse("F2139EFC-D1AF-4DE0-A183-5739EE5027D5");
        public static readonly Guid Büro_Praxis_Kauf_DSN = Guid.Parse("221C1E1C-02AF-44E1-91D5-8DAB16E565AA");
        public static readonly Guid Produktion_Hallen_Miete_DSN = Guid.Parse("A7E9B41F-A9A3-4B2D-BB77-416E683B13E0");
        public static readonly Guid Produktion_Hallen_Kauf_DSN = Guid.Parse("A5CD6679-9504-4647-82FB-E806383B4F73");
        public static readonly Guid Gastronomie_Beherberg_Miete_DSN = Guid.Parse("8F342A56-9A96-46F9-8D43-BF480BAF8F18");
        public static readonly Guid Gastronomie_Beherberg_Kauf_DSN = Guid.Parse("F2C5544A-9363-4FC2-B3B9-7DCDC1821711");
        public static readonly Guid Sonstige_Gew_Immobilien_Miete_DSN = Guid.Parse("909D6406-C71C-4305-A94B-083B8BC07724");
        public static readonly Guid Sonstige_Gew_Immobilien_Kauf_DSN = Guid.Parse("324228A9-28AC-4673-8E5D-732D9D833880");
    }
}

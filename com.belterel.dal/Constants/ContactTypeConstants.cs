using System;

namespace com.belterel.dal.Constants
{
    /// <summary>
    /// DSN keys for contact field types. Stored rows must carry these exact values to be
    /// recognised.
    /// </summary>
    public static class ContactTypeConstants
    {
        /// <summary>
        /// Das Feld enthält eine Büro-Telefonnummer.
        /// </summary>
        public static readonly Guid Office = Guid.Parse("1FEB2033-7850-44A0-919C-75BCC50F99B8");

        /// <summary>
        /// Das Feld enthält die Büro-Telefonnummer des Assistenten.
        /// </summary>
        public static readonly Guid Secretary = Guid.Parse("074FBB74-EE19-44D5-9608-5B55D1F39DF4");

        /// <summary>
	    /// Das Feld enthält eine Handy-Nummer des Kontakts.
	    /// </summary>
	    public static readonly Guid Mobile = Guid.Parse("C30AEB5A-85F8-4335-B321-598AAEC8F40A");

        /// <summary>
        /// Das Feld enthält einer privaten Nummer des Kontakts.
        /// </summary>
        public static readonly Guid Private = Guid.Parse("53E57451-2D06-4927-B55A-2A25E5DCBA41");

	    /// <summary>
	    /// Das Feld enthält eine Fax-Nummer des Kontakts.
	    /// </summary>
	    public static readonly Guid Fax = Guid.Parse("BC415F18-FB6F-4BAB-AF8F-8F4513302F96");

	    /// <summary>
	    /// Das Feld enthält eine E-Mail-Adresse des Kontakts.
	    /// </summary>
	    public static readonly Guid Email = Guid.Parse("C451E716-7025-4EE9-8579-E2D0C6E26888");

        /// <summary>
        /// Das Feld enthält keine genaure Angabe des Kontakt-Typs.
        /// </summary>
        public static readonly Guid Sonst = Guid.Parse("A0D59022-A36F-4F39-B049-D71477532307");
    }
}

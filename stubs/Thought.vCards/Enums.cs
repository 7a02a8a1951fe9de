// Stand-in for the Thought.vCards library, NOT the real one: only the enums and members that the project's
// code names (com.belterel.mobilesync AdConverter), plus Default/Unknown/Preferred, which the reader needs for untyped or "pref" values.

using System;

namespace Thought.vCards
{
    /// <summary>Gender of the person (written as X-GENDER).</summary>
    public enum vCardGender
    {
        Unknown = 0,
        Female = 1,
        Male = 2
    }

    /// <summary>TYPE parameters of a TEL property; a number may have several (TYPE=CELL,VOICE).</summary>
    [Flags]
    public enum vCardPhoneTypes
    {
        Default = 0,
        BBS = 1,
        Car = 2,
        Cellular = 4,
        Fax = 8,
        Home = 16,
        IPhone = 32,
        MessagingService = 64,
        Pager = 128,
        Preferred = 256,
        Voice = 512,
        Work = 1024
    }

    /// <summary>Kind of e-mail address (the TYPE of an EMAIL property).</summary>
    public enum vCardEmailAddressType
    {
        Internet = 0,
        AOL = 1,
        AttMail = 2,
        X400 = 3
    }

    /// <summary>TYPE of a URL property.</summary>
    [Flags]
    public enum vCardWebsiteTypes
    {
        Default = 0,
        Work = 1
    }
}

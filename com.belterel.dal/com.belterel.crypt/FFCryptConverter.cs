namespace com.belterel.crypt
{
    /// <summary>
    /// Codes the users' passwords (BEN.PAßWORT). A password in this format carries the prefix FF2:,
    /// older ones are coded with CodingStringBelteRel alone.
    /// </summary>
    public static class FFCryptConverter
    {
        public const string Prefix = "FF2:";

        /// <summary>
        /// The password, or an empty string when the value is not in this format
        /// </summary>
        public static string DeCryptUserPassword(string coded)
        {
            if (coded == null || !coded.StartsWith(Prefix))
                return string.Empty;

            return CodingStringBelteRel.DeCryptString(coded.Substring(Prefix.Length));
        }
    }
}

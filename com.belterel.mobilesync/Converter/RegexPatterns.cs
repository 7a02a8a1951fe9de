namespace com.belterel.mobilesync.Converter {
	/// <summary>
	/// The negated class matches every character outside the listed ranges and newline.
	/// </summary>
	static class RegexPatterns
	{
		/// <summary>
		/// The regular expression to remove invalid fields from notes field.
		/// Thios regex contains valid chars
		/// </summary>
		internal const string RegexToCleanInvalidFields = @"[^\u0020-\u007F,\u00C0-\u011F,\u00A9,\u00AE\n]";
	}
}

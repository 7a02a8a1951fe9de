using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NLog;

namespace com.belterel.mobilesync.Converter
{
	/// <summary>
	/// This class provides functions to replace s certain char
	/// to another char
	/// </summary>
	internal static class ReplaceSpecialChars
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// List of type of characters which are replaced in the source string.
		/// Key contains the char to replace -> value contains replacement that will inserted into the source string
		/// </summary>
		private static Dictionary<string, string> replacements = new Dictionary<string, string>
		{
			{"€", " EUR "},
			{"@", "(at)"}
		};

		/// <summary>
		/// Replaces chars defined in this class in the specified source
		/// </summary>
		/// <param name="source">The source.</param>
		/// <returns></returns>
		internal static string ReplaceToFF(this string source)
		{
			if (String.IsNullOrWhiteSpace(source))
				return source;

			try
			{
				replacements.ForEach((curr) => source = source.Replace(curr.Key, curr.Value));
			}
			catch (Exception e)
			{
				Logger.Error(e);
			}

			return source;
		}

		/// <summary>
		/// Replaces chars defined in this class in the specified source
		/// </summary>
		/// <param name="source">The source.</param>
		/// <returns></returns>
		internal static string ReplaceToBaikal(string source)
		{
			if (String.IsNullOrWhiteSpace(source))
				return source;

			try
			{
				replacements.ForEach((curr) => source = source.Replace(curr.Value, curr.Key));
			}
			catch (Exception e)
			{
				Logger.Error(e);
			}

			return source;
		}



		public static string RemoveInvalidChars(this string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}
			Regex regex = HtmlExtensions.getRegEx(RegexPatterns.RegexToCleanInvalidFields, HtmlExtensions.m_RegexOptionsWithOutSingleLine);

			if (regex.IsMatch(value))
			{
				value = ReplaceToFF(value);
				value = regex.Replace(value, String.Empty);
				Logger.Info("removing unicode chars from note field");
			}
			return value;
		}
	}
}

using System.Collections.Concurrent;
using System.Text;
using System.Text.RegularExpressions;

namespace com.belterel
{
    /// <summary>
    /// Helpers for the HTML of mails: finds the HTML content and disarms scripts, event handlers and critical tags
    /// </summary>
    public static class HtmlExtensions
    {
        public const RegexOptions m_RegexOptionsWithOutSingleLine = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant;
        public const RegexOptions m_RegexOptions = m_RegexOptionsWithOutSingleLine | RegexOptions.Singleline;

        /// <summary>
        /// Prefix that makes a browser ignore a tag or an attribute
        /// </summary>
        public const string DisabledPrefix = "x-disabled-";

        private const string CriticalTags = "script|iframe|frame|frameset|object|embed|applet|meta|link|base";

        private static readonly ConcurrentDictionary<string, Regex> Regexes = new ConcurrentDictionary<string, Regex>();

        public static Regex getRegEx(string pattern, RegexOptions options)
        {
            return Regexes.GetOrAdd($"{(int) options}:{pattern}", key => new Regex(pattern, options));
        }

        public static bool ContainsHtmlTags(StringBuilder html)
        {
            return html != null && getRegEx(@"<\s*/?\s*[a-z!][^>]*>", m_RegexOptions).IsMatch(html.ToString());
        }

        /// <summary>
        /// The document from &lt;!DOCTYPE or &lt;html to &lt;/html&gt;, or the whole text when it has no such frame
        /// </summary>
        public static string ExtractHtmlContent(string html)
        {
            if (string.IsNullOrEmpty(html))
                return string.Empty;

            var match = getRegEx(@"(<!doctype[^>]*>\s*)?<html\b.*</html\s*>", m_RegexOptions).Match(html);
            return match.Success ? match.Value : html;
        }

        /// <summary>
        /// onclick="..." in a tag becomes x-disabled-onclick="..."
        /// </summary>
        public static string PrefixEventHandlerInTags(string html)
        {
            return getRegEx(@"(?<=<[^>]*\s)(on[a-z]+\s*=)", m_RegexOptions)
                .Replace(html ?? string.Empty, m => DisabledPrefix + m.Groups[1].Value);
        }

        /// <summary>
        /// href="javascript:..." in a tag becomes href="x-disabled-javascript:..."
        /// </summary>
        public static string PrefixInlinedJsInTags(string html)
        {
            return getRegEx(@"(?<=<[^>]*=\s*[""']?\s*)((?:java|vb)script\s*:)", m_RegexOptions)
                .Replace(html ?? string.Empty, m => DisabledPrefix + m.Groups[1].Value);
        }

        /// <summary>
        /// &lt;script ...&gt; and &lt;/script&gt; (and the other critical tags) become &lt;x-disabled-script ...&gt;
        /// </summary>
        public static string PrefixCriticalHtmlTags(string html)
        {
            return getRegEx($@"(<\s*/?\s*)({CriticalTags})\b", m_RegexOptions)
                .Replace(html ?? string.Empty, m => m.Groups[1].Value + DisabledPrefix + m.Groups[2].Value);
        }
    }
}

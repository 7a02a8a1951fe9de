/*
 * Exposes string helpers to COM clients under a ProgId, with each method a thin wrapper. HTML
 * sanitising goes through HtmlExtensions, CSS inlining through CSSController, date parsing uses
 * the current culture, and entity encoding and decoding use HttpUtility.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using com.belterel.utils.COM.Extensions;

namespace com.belterel.utils.COM
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("728588AC-0841-4DE4-98F7-5E28D7215160")]
    [ProgId("BELTEREL.netUtil")]
    [ComDefaultInterface(typeof(IUtil))]
    public class Util : IUtil
    {
        public string RemoveCriticalHtmlTags(string pHTML)
        {
            // A null input becomes an empty string before the passes run, instead of failing. The
            // three passes run in order: event handler attributes, inline script, then critical
            // tags.
            var input = pHTML == null ? string.Empty : pHTML;
            input = HtmlExtensions.PrefixEventHandlerInTags(input);
            input = HtmlExtensions.PrefixInlinedJsInTags(input);
            input = HtmlExtensions.PrefixCriticalHtmlTags(input);
            return input;
        }

        public string makeStylesInline(string pHTML)
        {
            return PerformerUtil.Mail.CSSController.makeStylesInline(pHTML);
        }

        public bool IsRealDateTime(string pDatetime)
        {
            DateTime parsed;
            return DateTime.TryParse(pDatetime, out parsed);
        }

        public string GetParsedDateTime(string pDatetime)
        {
            DateTime parsed;
            // The parsed value is re-rendered in the current culture's default format. An
            // unparsable or null input yields an empty string.
            return DateTime.TryParse(pDatetime, out parsed) ? parsed.ToString() : "";
        }

        public string HTML2ASCII(string pHTML)
        {
            return System.Web.HttpUtility.HtmlDecode(pHTML);
        }

        public string ASCII2HTML(string pASCII)
        {
            return System.Web.HttpUtility.HtmlEncode(pASCII);
        }

        public string WellFormatedHtml(string pHTML)
        {
            return pHTML;
        }

        public string FormatLinksWithHttps(string pHTML)
        {
            StringBuilder stringBuilder = new StringBuilder(pHTML);
            stringBuilder.Replace("href=//", "href=https://");
            stringBuilder.Replace("href=\"//", "href=\"https://");
            stringBuilder.Replace("url(//", "url(https://");
            return stringBuilder.ToString();
        }
    }
}

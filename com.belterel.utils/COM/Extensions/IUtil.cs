/*
 * Declares the dispatch-only COM interface through which late-bound COM clients reach the HTML,
 * date and encoding helpers that Util implements.
 */
using System.Runtime.InteropServices;

namespace com.belterel.utils.COM.Extensions
{
    /// <summary>
    /// Because the interface is IDispatch-only, clients resolve members by name at run time, so
    /// renaming a member changes what callers must call.
    /// </summary>
    [ComVisible(true)]
    [Guid("BA737FC3-ACC6-4DA4-B45C-F36B56BCBB79")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUtil
    {
        string RemoveCriticalHtmlTags(string pHTML);
        string makeStylesInline(string pHTML);
        bool IsRealDateTime(string pDatetime);
        string GetParsedDateTime(string pDatetime);

        string HTML2ASCII(string pHTML);

        string ASCII2HTML(string pASCII);

        string WellFormatedHtml(string pHTML);

        string FormatLinksWithHttps(string pHTML);
    }
}

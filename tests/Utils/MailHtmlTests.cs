using com.belterel.utils.COM;
using com.belterel.utils.PerformerUtil.Mail;
using Xunit;

namespace MobileSyncService.Tests.Utils
{
    public class MailHtmlTests
    {
        [Fact]
        public void StylesOfTheHeadAreMovedIntoTheTags()
        {
            var html = "<html><head><style>p { color: red; }</style></head><body><p>Hallo</p></body></html>";

            var inlined = CSSController.makeStylesInline(html);

            Assert.Contains("<p style=\"color: red", inlined);
            Assert.DoesNotContain("<style>", inlined);
            Assert.Equal("plain text", CSSController.makeStylesInline("plain text"));
        }

        [Fact]
        public void UtilDisarmsScriptsEventHandlersAndJavascriptLinks()
        {
            var util = new Util();

            var cleaned = util.RemoveCriticalHtmlTags("<p onclick=\"steal()\">x</p><script>alert(1)</script><a href=\"javascript:run()\">y</a>");

            Assert.DoesNotContain("<script", cleaned);
            Assert.DoesNotContain(" onclick=", cleaned);
            Assert.DoesNotContain("\"javascript:", cleaned);
            Assert.Contains("<p ", cleaned);
            Assert.Contains(">alert(1)<", cleaned);
            Assert.Equal("<a href=\"https://example.org\">", util.FormatLinksWithHttps("<a href=\"//example.org\">"));
            Assert.Equal("a &amp; b", util.ASCII2HTML("a & b"));
        }

        [Fact]
        public void EveryHandlerAndScriptLinkOfATagIsDisarmedNotOnlyTheFirst()
        {
            var cleaned = new Util().RemoveCriticalHtmlTags("<img onload=\"a()\" onerror=\"b()\" src=\"javascript:c()\" lowsrc=\"javascript:d()\">");

            Assert.Equal("<img x-disabled-onload=\"a()\" x-disabled-onerror=\"b()\" src=\"x-disabled-javascript:c()\" lowsrc=\"x-disabled-javascript:d()\">", cleaned);
        }

        [Fact]
        public void AnUnquotedProtocolRelativeLinkBecomesAnHttpsLinkWithoutAStrayQuote()
        {
            Assert.Equal("<a href=https://example.org>x</a>", new Util().FormatLinksWithHttps("<a href=//example.org>x</a>"));
        }
    }
}

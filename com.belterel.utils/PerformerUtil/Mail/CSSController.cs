/*
 * Moves CSS from style blocks into inline style attributes with PreMailer.Net, for input that
 * contains HTML tags. makeStylesInline first reduces the input to the content returned by
 * HtmlExtensions.ExtractHtmlContent, and then makeInline rewrites the builder in place. If
 * PreMailer reports warnings or throws, the extracted content is returned without inlining.
 */
using NLog;
using PreMailer.Net;
using System;
using System.Text;

namespace com.belterel.utils.PerformerUtil.Mail
{
    public static class CSSController
    {
        private static void makeInline(StringBuilder htmlInput)
        {
            try
            {
                // The arguments remove style elements after inlining, skip elements matching the
                // #ignoreInlineStyler selector, add no extra CSS, strip id and class attributes,
                // and keep comments.
                var inlineResult = PreMailer.Net.PreMailer.MoveCssInline(htmlInput.ToString(), true, "#ignoreInlineStyler", null, true, false);
                // Any warning discards the result and leaves the extracted content in the builder.
                if (inlineResult.Warnings.Count > 0)
                {
                    foreach (var w in inlineResult.Warnings)
                    {
                        Logger.Error("PreMailer Warnings: " + w);
                    }
                }
                else
                {
                    htmlInput.Clear();
                    var resultLength = 0;
                    try
                    {
                        resultLength = inlineResult.Html.Length;
                    }
                    catch
                    {
                        resultLength = -1;
                    }
                    Logger.Error($"makeInline input/result : {htmlInput.Length}/{resultLength}");
                    htmlInput.Append(inlineResult.Html);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Converting Styles failed ... " + ex.Message);
            }
        }

        public static string makeStylesInline(string strHtml)
        {
            var htmlInput = new StringBuilder(strHtml);
            // Input without tags is returned unchanged, skipping both extraction and inlining.
            if (HtmlExtensions.ContainsHtmlTags(htmlInput))
            {
                htmlInput.Clear();
                htmlInput.Append(HtmlExtensions.ExtractHtmlContent(strHtml));
                makeInline(htmlInput);
            }
            return htmlInput.ToString();
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}

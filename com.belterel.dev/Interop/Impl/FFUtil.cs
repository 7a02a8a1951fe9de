/*
 * Resolves text placeholders written in curly braces against one stored entity, using a host
 * application object reached only through dynamic calls. FFPlaceholder.GetSpezialText collects the
 * distinct brace tokens of a text and resolves each one through FFUtil.GetSinglePlatzhalter, with
 * an optional language-specific variant and a bare-name retry. FFUtil.ReplacePlatzhalter scans a
 * text one character at a time instead, and replaces each token in place. GetSinglePlatzhalter
 * answers JETZT and HEUTE locally and sends every other name to the host's GetRecordset and
 * Get_Platzhalter, using a query built from the entity's type and DSN.
 */
using ADODB;
using com.belterel.models;
using com.belterel.models.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using com.belterel.models.Enums;

namespace com.belterel.dev.Interop.Impl
{
    public class FFPlaceholder
    {
        /// <summary>
        /// Builds the result by resolving each distinct token once and replacing every occurrence
        /// of it, then appending brakeText. A failure on one token is swallowed, so that token
        /// stays in the text unchanged. A null spezialText throws before any replacement happens.
        /// </summary>
        public String GetSpezialText<T>(T entity, String brakeText, String spezialText, String lcid) where T : MainBaseModel
        {
            List<string> tmpList = FillSpezialTextList(spezialText);

            String returnText = spezialText;

            // With a null entity no token is resolved, and the text comes back unchanged except
            // for the appended brakeText.
            if(entity!=null)
            foreach (var tmpText in tmpList.ToList())
            {
                try
                {
                    // The first lookup passes the token with its braces still on, for example
                    // "{NAME}".
                    var replace = Dev.Application.FFUtil.GetSinglePlatzhalter(entity, tmpText, false, "");

                    //try mit LCID:
                    try
                    {
                        if (lcid != "0")
                        {
                            // For lcid "1031", the token "{NAME}" becomes "{NAME_LCID1031}".
                            // Because the previous result is passed as the default, an empty
                            // localized value keeps the first value.
                            var platzhalterName = tmpText.Replace("}", "").Replace("{", "");
                            var lcidPlatzhalter = "{" + platzhalterName + "_LCID" + lcid + "}";
                            replace = Dev.Application.FFUtil.GetSinglePlatzhalter(entity, lcidPlatzhalter, false, replace);
                        }
                    }
                    catch
                    {
                    }

                    // Last try with the bare name, for example "NAME", when neither the braced nor
                    // the localized lookup gave any text.
                    if (String.IsNullOrEmpty(replace))
                    {
                        var platzhalterName = tmpText.Replace("{", "").Replace("}", "");
                        replace = Dev.Application.FFUtil.GetSinglePlatzhalter(entity, platzhalterName, false, "");
                    }

                    // String.Replace swaps every occurrence of the token, which is why the list
                    // holds each token only once.
                    returnText = returnText.Replace(tmpText, replace);
                }
                catch
                {
                }
            }


            returnText += brakeText;

            return returnText;
        }

        /// <summary>
        /// Returns each distinct "{...}" token in order of first appearance. For "a {X} b {Y} {X}"
        /// it returns ["{X}", "{Y}"]. An empty text gives an empty list.
        /// </summary>
        private List<String> FillSpezialTextList(String tmpText)
        {
            var tmpList = new List<String>();
            int start = 0;
            int end = 0;


            do
            {
                start = tmpText.IndexOf("{");
                if (start == -1)
                {
                    return tmpList;
                }


                end = tmpText.IndexOf("}", start + 1);
                if (end != -1)
                {
                    var subString = tmpText.Substring(start, end - start + 1);
                    tmpList.Add(subString);
                    // Removing every copy of the found token keeps it from being found again, so
                    // duplicates are listed once.
                    tmpText = tmpText.Replace(subString, "");
                }
                else
                {
                    // A "{" with no later "}" is dropped, and scanning goes on after it. For
                    // "x{ab" nothing is listed.
                    tmpText = tmpText.Substring(start + 1);
                }
            }
            while (tmpText.IndexOf("{") != -1);
            return tmpList;
        }
    }

    public class FFUtil
    {
        /// <summary>
        /// The host object: every call on it is bound at run time through dynamic, so a member it
        /// lacks fails only when it is called.
        /// </summary>
        private object _application;

        public FFUtil(object app)
        {
            _application = app;
        }

        #region GetPlatzhalter

        /// <summary>
        /// Replaces each "{name}" token in place and returns the new text. Text that is inserted is
        /// not scanned again, because the index jumps past it. A "}" that is not inside a token is
        /// kept as plain text.
        /// </summary>
        public string ReplacePlatzhalter<T>(T entitiy, String strText, Boolean blnHtml = false, String strDefault = "") where T : BaseModel
        {
            String strSearch = strText;
            var nInd = 1;
            var blnFoundStart = false;
            var blnFoundComplete = false;
            var strPlaceholder = String.Empty;

            for (nInd = 1; nInd <= strSearch.Length; nInd++)
            {
                var cAtom = strSearch.Substring(nInd - 1, 1);

                if (blnFoundStart)
                {
                    // A space or carriage return ends the token it is in, so text such as "{ a }"
                    // is left as it is.
                    if (cAtom == " " || cAtom == "\r")
                    {
                        strPlaceholder = "";
                        blnFoundStart = false;
                    }
                }

                if (!blnFoundStart && cAtom == "{")
                {
                    strPlaceholder = cAtom;
                    blnFoundStart = true;
                }
                else if (blnFoundStart && cAtom == "}")
                {
                    strPlaceholder = strPlaceholder + cAtom;
                    blnFoundComplete = true;
                }
                else if (blnFoundStart && !blnFoundComplete)
                {
                    strPlaceholder = strPlaceholder + cAtom;
                }

                if (blnFoundComplete)
                {
                    blnFoundStart = false;
                    blnFoundComplete = false;

                    // The braces are trimmed before the lookup, so GetSinglePlatzhalter receives
                    // the bare name.
                    var strValue = GetSinglePlatzhalter(entitiy, strPlaceholder.Trim('{', '}'), blnHtml, strDefault);

                    // nInd is the 1-based position of the closing brace. After the shift, nInd
                    // minus the value's length is the 0-based start of the token. In "Hi {Name}!"
                    // with value "Bob", 9 becomes 6, the token at index 3 is replaced, and the
                    // scan goes on at "!".
                    nInd += strValue.Length - strPlaceholder.Length;
                    strSearch = strSearch.Remove(nInd - strValue.Length, strPlaceholder.Length).Insert(nInd - strValue.Length, strValue);

                    strPlaceholder = "";
                }
            }

            return strSearch;
        }

        /// <summary>
        /// Returns the value of one placeholder name, matched regardless of case. When blnHtml is
        /// set, CRLF becomes "&lt;br&gt;". An empty result is replaced by strDefault.
        /// </summary>
        public string GetSinglePlatzhalter<T>(T entitiy, string strPlatzhalter, Boolean blnHtml = false, String strDefault = "") where T : BaseModel
        {
            var strSql = String.Empty;
            // Chooses the table from the generic type and puts the DSN in upper case inside
            // braces. For any other type strSql stays empty and is still passed on to the host.
            if (typeof(T) == typeof(Address))
                strSql = "Select * from ad where dsn = '{" + entitiy.DSN.ToString().ToUpper() + "}'";
            if (typeof(T) == typeof(Estate))
                strSql = "Select * from obj where dsn = '{" + entitiy.DSN.ToString().ToUpper() + "}'";
            if (typeof(T) == typeof(Activity))
                strSql = "Select * from akt where dsn = '{" + entitiy.DSN.ToString().ToUpper() + "}'";
            if (typeof(T) == typeof(Inquiry))
                strSql = "Select * from anf where dsn = '{" + entitiy.DSN.ToString().ToUpper() + "}'";
            if (typeof(T) == typeof(Project))
                strSql = "Select * from Projekte where dsn = '{" + entitiy.DSN.ToString().ToUpper() + "}'";
            if (typeof(T) == typeof(User))
                strSql = "Select * from Ben where dsn = '{" + entitiy.DSN.ToString().ToUpper() + "}'";

            string strBack = string.Empty;
            switch (strPlatzhalter.ToUpper())
            {
                case "JETZT":
                    strBack = DateTime.Now.ToString();
                    break;
                case "HEUTE":
                    // Keeps only the first ten characters of the current date and time as
                    // formatted by the current culture.
                    strBack = DateTime.Now.ToString().Remove(10);
                    break;
                default:
                    // Every other name goes to the host: it first opens a recordset for strSql,
                    // and then gets the value from Get_Platzhalter.
                    Recordset recordset = ((dynamic)_application).GetRecordset(strSql);
                    strBack = ((dynamic)_application).Get_Platzhalter(recordset, strPlatzhalter, strSql);
                    if (blnHtml)
                        strBack = strBack.Replace("\r\n", "<br>");
                    break;
            }

            if (strBack == "")
                strBack = strDefault;
            return strBack;
        }

        #endregion GetPlatzhalter

        /// <summary>
        /// Forwards both GUIDs as strings to the host's blob object and returns its result.
        /// </summary>
        public string CheckOut(Guid strBlobDsn, Guid aktDsn, string info)
        {
            return ((dynamic)_application).Get_oBlob().CheckOut(strBlobDsn.ToString(), aktDsn.ToString(), info);
        }

        public void MessageBox(String message)
        {
            ((dynamic)_application).Util.MessageBox(message);
        }
    }

    public static class StringExtensionMethods
    {
        /// <summary>
        /// Replaces only the first match. IndexOf(string) compares by culture, and an empty search
        /// string matches at position 0, so replace is put in front of the text.
        /// </summary>
        public static string ReplaceFirst(this string text, string search, string replace)
        {
            int pos = text.IndexOf(search);
            if (pos < 0)
            {
                return text;
            }

            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }
    }
}

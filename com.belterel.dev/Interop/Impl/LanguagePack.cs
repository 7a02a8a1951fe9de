/*
 * Wraps the application's language pack object, taken through dynamic access when the wrapper is
 * built, and forwards translation calls to it. Each translate method first checks that the pack
 * was found and throws if it was not. TranslateControls walks a WinForms control tree, translating
 * Text through TranslateStringUnicode. It picks what to do for each child from the simple name of
 * that child's runtime type.
 */
using System;

namespace com.belterel.dev.Interop.Impl
{
    public class LanguagePack
    {
        private dynamic FFLanguagePack;
        private dynamic _application;

        public LanguagePack (object app)
        {
            _application = app;
            // The pack is read only once, here; if the application returns null, every later
            // Translate call throws.
            FFLanguagePack = _application.LanguagePack;
        }

        public string TranslateContent (eContentTableTypes eTable, string strSource, eContentFieldname eFieldName, string strParent = "")
        {
            if (FFLanguagePack == null)
            {
                throw new Exception ("BelteRel.Application 'LanguagePack' was not initialized.");
            }

            return FFLanguagePack.TranslateContent (eTable, strSource, eFieldName, strParent);
        }

        public string TranslateValue (eGUITableType eTable, string strValue)
        {
            if (FFLanguagePack == null)
            {
                throw new Exception ("BelteRel.Application 'LanguagePack' was not initialized.");
            }

            return FFLanguagePack.TranslateValue (eTable, strValue);
        }

        public string TranslateStringUnicode (string strSource)
        {
            if (FFLanguagePack == null)
            {
                throw new Exception ("BelteRel.Application 'LanguagePack' was not initialized.");
            }

            return FFLanguagePack.TranslateStringUnicode (strSource);
        }

        /// <summary>
        /// Passing null does nothing. A failure while translating the root's own text is swallowed,
        /// but failures while translating its children are not caught.
        /// </summary>
        public void TranslateControls (System.Windows.Forms.Control oSource)
        {
            System.Windows.Forms.Control oChild = null;
            if (oSource != null)
            {
                try
                {
                    if (!string.IsNullOrEmpty (oSource.Text))
                    {
                        oSource.Text = TranslateStringUnicode (oSource.Text);
                    }
                }
                catch { }

                foreach (var item in oSource.Controls)
                {
                    oChild = (System.Windows.Forms.Control)item;
                    if (oChild != null)
                    {
                        // Matching is by exact type name, so a subclass such as a custom button
                        // named MyButton falls to default and is neither translated nor searched
                        // for children.
                        switch (oChild.GetType ().Name)
                        {
                            case "StatusStrip":
                            case "TextBox":
                            case "PictureBox":
                            case "UltraTree":
                            case "UltraProgressBar":
                                break;

                            case "Panel":
                                // The recursive call translates the panel's own text first,
                                // because that text is the root text in the nested call.
                                TranslateControls (oChild);
                                break;

                            case "CheckBox":
                            case "Button":
                            case "Label":
                            case "Form":
                                // These leaf controls have their text translated even when it is
                                // empty, unlike the root, which is checked with IsNullOrEmpty.
                                oChild.Text = TranslateStringUnicode (oChild.Text);
                                break;

                            case "ListBox":
                                oChild.Text = TranslateStringUnicode (oChild.Text);
                                break;

                            case "TabPage":
                            case "TabControl":
                            case "GroupBox":
                                TranslateControls (oChild);
                                break;

                            case "UltraLabel":
                            case "UltraButton":
                                oChild.Text = TranslateStringUnicode (oChild.Text);
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
        }
    }
}

/*
 * Reads rows of the pane's spreadsheet list into Selection objects: one row by its number, every
 * row, or only rows whose first cell is selected. All three public methods cast the dynamic pane's
 * list to the spread control, set its action to fetch the multi-selection, then pass row numbers
 * to createResult. createResult moves the control's current Row and Col while reading, so the
 * control's cursor is state that all of them share. Any failure outside a single cell read is
 * rethrown wrapped, and any partly built list is dropped.
 */
using System;
using System.Collections.Generic;

namespace com.belterel.dev.Interop.Impl.Helper.Selection
{
    internal static class SelectionDao
    {
        /// <summary>
        /// rowNr must be numeric text: "3" reads row 3, while "x" makes Convert.ToInt32 throw a
        /// FormatException, which is rethrown wrapped.
        /// </summary>
        internal static Selection GetByRowNr (string rowNr, dynamic m_oFFPane)
        {
            var list = (FPUSpreadADO.fpSpread)m_oFFPane.list;
            Selection result = null;
            try
            {
                list.Action = FPUSpreadADO.ActionConstants.ActionGetMultiSelection;
                result = createResult (list, Convert.ToInt32 (rowNr));
            }
            catch (Exception ex)
            {
                throw new Exception ("Could not initialize the SelectionResult.", ex);
            }

            return result;
        }

        internal static List<Selection> GetAll (dynamic m_oFFPane)
        {
            var list = (FPUSpreadADO.fpSpread)m_oFFPane.list;
            List<Selection> result = new List<Selection> ();
            try
            {
                list.Col = 1;
                list.Row = 1;
                list.Action = FPUSpreadADO.ActionConstants.ActionGetMultiSelection;
                // Rows are 1-based and MaxRows is inclusive, so a list with MaxRows 4 yields four
                // Selections for rows 1 to 4.
                for (int i = 1; i <= list.MaxRows; i++)
                {
                    var selection = createResult (list, i);
                    result.Add (selection);
                }
            }
            catch (Exception ex)
            {
                throw new Exception ("Could not initialize the SelectionResult.", ex);
            }

            return result;
        }

        internal static List<Selection> GetSelected (dynamic m_oFFPane)
        {
            var list = (FPUSpreadADO.fpSpread)m_oFFPane.list;
            List<Selection> result = new List<Selection> ();
            try
            {
                list.Col = 1;
                list.Row = 1;
                list.Action = FPUSpreadADO.ActionConstants.ActionGetMultiSelection;
                for (int i = 1; i <= list.MaxRows; i++)
                {
                    // Only column 1 of row i is checked, so a row counts as selected only when its
                    // first cell is selected.
                    if (list.IsCellSelected (1, i))
                    {
                        var selection = createResult (list, i);
                        result.Add (selection);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception ("Could not initialize the SelectionResult.", ex);
            }

            return result;
        }

        /// <summary>
        /// Each column has its own try block, so a bad cell leaves its property at the default
        /// (null, 0 or Guid.Empty) and the later columns are still read.
        /// </summary>
        private static Selection createResult (FPUSpreadADO.fpSpread list, int rowNr)
        {
            var result = new Selection ();
            result.RowNumber = rowNr.ToString ();

            // The row is set once, and each block below then only changes the column, leaving the
            // control on column 14 of this row.
            list.Row = rowNr;

            // Document
            try
            {
                list.Col = 1;
                result.Document = list.Text;
            }
            catch
            { }

            // Prio
            try
            {
                list.Col = 5;
                result.Prio = list.Text;
            }
            catch
            { }

            // Result
            try
            {
                list.Col = 6;
                result.Result = list.Text;
            }
            catch
            { }

            // ResultPercent
            try
            {
                list.Col = 7;
                // Text such as "75" gives 75; text such as "n/a" or an empty string throws, and
                // ResultPercent stays 0.
                result.ResultPercent = Convert.ToInt32 (list.Text);
            }
            catch
            { }

            // Internal
            try
            {
                list.Col = 9;
                result.Internal = list.Text;
            }
            catch
            { }

            // INT_DSN
            try
            {
                list.Col = 12;
                // An empty or malformed cell makes Guid.Parse throw, so INT_DSN stays Guid.Empty;
                // the same holds for columns 13 and 14.
                result.INT_DSN = Guid.Parse (list.Text);
            }
            catch
            { }

            // ANF_DSN
            try
            {
                list.Col = 13;
                result.ANF_DSN = Guid.Parse (list.Text);
            }
            catch
            { }

            // Estate_DSN
            try
            {
                list.Col = 14;
                result.Estate_DSN = Guid.Parse (list.Text);
            }
            catch
            { }


            return result;
        }
    }
}

/*
 * A plain data holder for one row read from the spreadsheet list: the row number as text, the
 * document, priority, result and percent, internal text, and three Guid keys.
 */
using System;
using com.belterel.models.Base;

namespace com.belterel.dev.Interop.Impl.Helper.Selection
{
    public class Selection : MainBaseModel
    {
        public string RowNumber { get; set; }
        public Guid INT_DSN { get; set; }
        public Guid ANF_DSN { get; set; }
        public string Document { get; set; }
        public string Prio { get; set; }
        public string Result { get; set; }
        public int ResultPercent { get; set; }
        public Guid Estate_DSN { get; set; }
        public string Internal { get; set; }
    }
}

/*
 * Wraps one named pane of the host application, chosen from the model type T, so callers can read,
 * filter, select and delete rows. The constructor maps T to a pane name and fetches the live pane
 * object through the dynamic application handle. Every later member works on that stored pane. Row
 * DSN lists come as pipe-separated strings from the pane and are turned into models through the
 * DAL in GetById. Grid-based members read the spreadsheet control directly. With the newer
 * selection they throw for F_ISR, and selection columns are read from the selection API list
 * instead.
 */
using com.belterel.dal.BelteRelDAL;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.dev.Interop.Impl.Helper;
using com.belterel.dev.Interop.Impl.Helper.Selection;
using com.belterel.interop;
using com.belterel.interop.Models;
using com.belterel.models;
using com.belterel.models.Base;
using com.belterel.utils.Extensions;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace com.belterel.dev.Interop.Impl
{
    public class FFPane<T>
    {
        /// <summary>
        /// Dynamic application handle, used to look up panes by name and to ask whether the new
        /// selection is available.
        /// </summary>
        private dynamic _application;
        /// <summary>
        /// Live pane object returned by _application.Panes for _ffPaneName; all pane calls go
        /// through it late-bound.
        /// </summary>
        private dynamic m_oFFPane;

        /// <summary>
        /// One-based spreadsheet column numbers in the selection pane; GetFF14ISR_Col uses the same
        /// numbers to choose a field of the selection API list.
        /// </summary>
        private const int selectionColumnEstateDsn = 14;
        private const int selectionColumnInquiryDsn = 13;
        private const int selectionColumnContactDsn = 12;
        private const int selectionColumnExposeType = 1;

        /// <summary>
        /// Read-only access to the selection column numbers so callers can pass them to
        /// GetISRColumn or GetAnyColumnList.
        /// </summary>
        public int SelectionColumnEstateDsn { get { return selectionColumnEstateDsn; } }
        public int SelectionColumnInquiryDsn { get { return selectionColumnInquiryDsn; } }
        public int SelectionColumnContactDsn { get { return selectionColumnContactDsn; } }
        public int SelectionColumnExposeType { get { return selectionColumnExposeType; } }

        /// <summary>
        /// Liste aller angezeigten DSNs
        /// </summary>
        public List<string> PaneDsnList
        {
            // Asks the pane for the DSN pipe list of every shown row, on each read.
            get { return GetLisMainDsnPipeList(); }
        }

        /// <summary>
        /// Liste aller selektierten DSNs
        /// </summary>
        public List<string> SelectedDsnList
        {
            // Same pipe list call with the only-selected flag set, so just the marked rows are
            // returned.
            get { return GetLisMainDsnPipeList(true); }
        }

        public string Name
        {
            // Pane name chosen in the constructor, or overwritten by CreateReminderPane.
            get { return _ffPaneName; }
        }

        /// <summary>
        /// Stays empty until the constructor matches T; an empty value after matching makes the
        /// constructor throw.
        /// </summary>
        private string _ffPaneName = string.Empty;

        /// <summary>
        /// Maps a pane name to the table alias used in the filter built by
        /// Show(IEnumerable&lt;Guid&gt;); F_AKT and F_VOR both filter on AKT. The lookup needs the
        /// current pane name to be one of these keys.
        /// </summary>
        Dictionary<string, string> _paneToTable = new Dictionary<string, string>
        {
            {"F_AD","AD"}, // Adresse
            {"F_AKT","AKT"}, // Aktivitäten
            {"F_VOR","AKT"}, // Wiedervorlage
            {"F_OBJ","OBJ"}, // Objekte
            {"F_PROJEKTE","PROJEKTE"}, // Projekte
            {"F_ANF","ANF"}, // Anfragen
            {"F_DETAILS","DETAILS"}, // Details
            {"F_AKTEN","AKTEN"}, // Akten
            {"F_VERTRÄGE","VERTRÄGE"}, // Verträge
            {"F_ISR","SELEKTION"}, // Selektion
        };

        /// <summary>
        /// Kostruktor
        /// </summary>
        /// <param name="app"></param>
        public FFPane(dynamic app)
        {
            // init
            _application = app;

            #region Paneliste
            // Each check is independent and matches T exactly, so a subclass of a listed model
            // sets no name.
            if (typeof(T) == typeof(Address))
            {
                _ffPaneName = "F_AD";
            }

            if (typeof(T) == typeof(Activity))
            {
                _ffPaneName = "F_AKT";
            }

            if (typeof(T) == typeof(Estate))
            {
                _ffPaneName = "F_OBJ";
            }

            if (typeof(T) == typeof(Project))
            {
                _ffPaneName = "F_PROJEKTE";
            }

            if (typeof(T) == typeof(Inquiry))
            {
                _ffPaneName = "F_ANF";
            }

            if (typeof(T) == typeof(Details))
            {
                _ffPaneName = "F_DETAILS";
            }

            if (typeof(T) == typeof(Document))
            {
                _ffPaneName = "F_AKTEN";
            }

            if (typeof(T) == typeof(Contract))
            {
                _ffPaneName = "F_VERTRÄGE";
            }

            if (typeof(T) == typeof(Selection))
            {
                _ffPaneName = "F_ISR";
            }

            if (typeof(T) == typeof(OutlookMail))
            {
                _ffPaneName = "F_OUTLOOKMAIL";
            }
            #endregion

            // No match means T has no pane, and construction stops before any pane lookup.
            if (string.IsNullOrEmpty(_ffPaneName))
            {
                throw new ArgumentException("Typ ist kein Pane");
            }

            // The pane is fetched once here; later calls use this reference instead of looking it
            // up again.
            m_oFFPane = _application.Panes(_ffPaneName);
        }
        
        /// <summary>
        /// Gibt das Model der gelb markierten Zeile im angegeben Pane zurück
        /// </summary>
        public T ActiveEntity()
        {
            // Stays default(T) when GetById finds no DSN or does not handle T.
            T result = default(T);

            // In the selection pane the DSN comes from the first selected list entry; with nothing
            // selected FirstOrDefault gives null and GetById returns default.
            if (Name == "F_ISR")
            {
                string selectedSelectionDsn = SelectedDsnList.FirstOrDefault();

                result = GetById(selectedSelectionDsn);
            }
            else
            {
                // Other panes report the DSN of the current row through their DSN property, which
                // the dynamic call passes to GetById as a string.
                result = (T)GetById(m_oFFPane.DSN);
            }

            return result;
        }

        /// <summary>
        /// Gibt eine Liste aller Elemente im aktuellen Pane zurück
        /// </summary>
        public List<T> EntityList()
        {
            // Empty when the pane shows no rows, since the pipe list then yields no entries.
            List<T> result = new List<T>();

            // IDs der Elemente im Pane holen
            foreach (string panelement in PaneDsnList)
            {
                // Curly braces are removed so the value fits the Guid constructor in GetById, for
                // example "{A…}" becomes "A…".
                string id = panelement.Replace("{", "").Replace("}", "");

                // Skips empty pieces of the pipe list, such as those produced by a trailing or
                // doubled separator.
                if (!string.IsNullOrEmpty(panelement))
                {
                    T entity = GetById(id);

                    // Rows whose DSN the DAL cannot resolve, or whose type GetById does not
                    // handle, are left out instead of being added as null.
                    if (entity != null)
                    {
                        result.Add(entity);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gibt eine Liste aller selektierten Elemente im aktuellen Pane zurück
        /// </summary>
        public List<T> SelectedEntityList()
        {
            // Same conversion as EntityList, but fed from the selected rows only.
            List<T> result = new List<T>();

            // IDs der Elemente im Pane holen
            foreach (string panelement in SelectedDsnList)
            {
                string id = panelement.Replace("{", "").Replace("}", "");

                if (!string.IsNullOrEmpty(panelement))
                {
                    T entity = GetById(id);

                    if (entity != null)
                    {
                        result.Add(entity);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gibt das Recordset des führenden Panes zurück
        /// </summary>
        /// <returns></returns>
        public object RecordSet()
        {
            // The recordset exists only in the old grid-based selection, so the new selection is
            // refused before the pane is touched.
            if (_ffPaneName == "F_ISR" && _application.isNewSelectionAvailable())
            {
                throw new NotImplementedException("Only possible with old Selection");
            }

            return m_oFFPane.rs;
        }


        /// <summary>
        /// Durchsucht die Entität auf dem aktuellen Pane nach dem Suchstring
        /// </summary>
        public List<T> FindByString(string searchString)
        {
            // Types without a query below return this empty list unchanged.
            List<T> result = new List<T>();

            switch (typeof(T).Name)
            {
                case "Address":
                    // Substring search: the single parameter is wrapped in % on both sides and
                    // tested against each listed column, so "ber" matches any address with "ber"
                    // in name, street, city and so on.
                    SqlCommand addressCommand = new SqlCommand(@"
select * from ad
where kennung like '%' + @searchString + '%'
or name like '%' + @searchString + '%'
or straße like '%' + @searchString + '%'
or land_plz like '%' + @searchString + '%'
or land like '%' + @searchString + '%'
or ort like '%' + @searchString + '%'
or ortsteil like '%' + @searchString + '%'
or stichwort like '%' + @searchString + '%'
or stichwort2 like '%' + @searchString + '%'
or email like '%' + @searchString + '%'
");
                    // The search text is bound as a parameter, not pasted into the SQL string.
                    addressCommand.Parameters.AddWithValue("@searchString", searchString);
                    // Results are ordered by BelteRelID, then the concrete list is converted to
                    // List<T>, which succeeds because T is Address in this branch.
                    result = Dev.Dal.Address.GetByCommand(addressCommand).OrderBy(entity => entity.BelteRelID).ToList() as List<T>;
                    break;

                case "Estate":
                    SqlCommand estateCommand = new SqlCommand(@"
select * from obj
where kennung like '%' + @searchString + '%'
or intern like '%' + @searchString + '%'
or stichwort like '%' + @searchString + '%'
");
                    estateCommand.Parameters.AddWithValue("@searchString", searchString);
                    result = Dev.Dal.Estate.GetByCommand(estateCommand).OrderBy(entity => entity.BelteRelID).ToList() as List<T>;
                    break;

                // Activity, Project, Inquiry, Document and Contract have no query yet and give an
                // empty list.
                case "Activity":
                    break;

                case "Project":
                    break;

                case "Inquiry":
                    break;

                case "Document":
                    break;

                case "Contract":
                    break;
            }

            return result;
        }

        /// <summary>
        /// Durchsucht die Entität auf dem aktuellen Pane mit dem angegebenen Befehl
        /// </summary>
        public List<T> FindByCommand(SqlCommand searchCommand)
        {
            // Types not named in the switch, such as Selection, give an empty list; the command is
            // run as given by the DAL for T.
            List<T> result = new List<T>();

            switch (typeof(T).Name)
            {
                case "Address":
                    result = Dev.Dal.Address.GetByCommand(searchCommand).OrderBy(entity => entity.BelteRelID).ToList() as List<T>;
                    break;

                case "Estate":
                    result = Dev.Dal.Estate.GetByCommand(searchCommand).OrderBy(entity => entity.BelteRelID).ToList() as List<T>;
                    break;

                case "Activity":
                    result = Dev.Dal.Activity.GetByCommand(searchCommand).OrderBy(entity => entity.BelteRelID).ToList() as List<T>;
                    break;

                case "Project":
                    result = Dev.Dal.Project.GetByCommand(searchCommand).OrderBy(entity => entity.BelteRelID).ToList() as List<T>;
                    break;

                case "Inquiry":
                    result = Dev.Dal.Inquiry.GetByCommand(searchCommand).OrderBy(entity => entity.BelteRelID).ToList() as List<T>;
                    break;

                case "Document":
                    result = Dev.Dal.Document.GetByCommand(searchCommand).OrderBy(entity => entity.BelteRelID).ToList() as List<T>;
                    break;

                case "Contract":
                    result = Dev.Dal.Contract.GetByCommand(searchCommand).OrderBy(entity => entity.BelteRelID).ToList() as List<T>;
                    break;

                // Details rows are loaded through the address details DAL.
                case "Details":
                    result = Dev.Dal.AddressDetails.GetByCommand(searchCommand).OrderBy(entity => entity.BelteRelID).ToList() as List<T>;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Gibt die Steuerelemente im Pane zurück
        /// </summary>
        public G Control<G>() where G : ctlBase
        {
            // Each model type gets its own control wrapper; if G is not that wrapper type, the
            // as-cast yields null.
            if (typeof(T) == typeof(Address))
            {
                return new ctlAD(m_oFFPane) as G;
            }

            if (typeof(T) == typeof(Activity))
            {
                return new ctlAKT(m_oFFPane) as G;
            }

            if (typeof(T) == typeof(Inquiry))
            {
                return new ctlANF(m_oFFPane) as G;
            }

            if (typeof(T) == typeof(Selection))
            {
                return new ctlISR(m_oFFPane) as G;
            }

            if (typeof(T) == typeof(Estate))
            {
                return new ctlOBJ(m_oFFPane) as G;
            }

            if (typeof(T) == typeof(OutlookMail))
            {
                // For OutlookMail the model class itself wraps the pane.
                return new OutlookMail(m_oFFPane) as G;
            }

            // Types without their own wrapper get the base control.
            return new ctlBase(m_oFFPane) as G;
        }

        /// <summary>
        /// Fetches the DSN list from the pane as one pipe-separated string; the flag is passed to
        /// the pane as 1 for selected rows and 0 for all rows.
        /// </summary>
        public List<string> GetLisMainDsnPipeList(bool onlySelected = false)
        {
            //ListMainDsn
            string dsns = m_oFFPane.GetLisMainDsnPipeList(onlySelected ? 1 : 0);
            
            // An empty or null answer means no rows, so an empty list is returned instead of one
            // empty entry.
            if (string.IsNullOrEmpty(dsns))
            {
                return new List<string>();
            }

            // "a|b|c" becomes ["a", "b", "c"]; empty pieces are kept and filtered later by the
            // callers.
            return new List<string>(dsns.Split('|'));
        }
                 
        #region Spaltenweises Ermitteln des F14 Inhalts fürs FF16
        
        /// <summary>
        /// Gibt eine Liste aller Elemente für die angegebene Spalte im aktuellen Pane zurück. Geht Pane-übergreifend und FF-Version übergreifend!
        /// </summary>
        /// <param name="column">Spalte: in der neuen Selektion werden nur die 1. und 14. Spalte unterstützt</param>
        /// <returns></returns>
        public List<string> GetISRColumn(int column)
        {
            // Picks the source from the selection mode: the old grid is read cell by cell, the new
            // one through its API list.
            if (!Dev.Application.UseNewSelection())
            {
                return GetAnyColumnList(false, column);
            }
            else
            {
                return GetFF14ISR_Col(column);
            }
        }

        /// <summary>
        /// Gibt eine Liste aller Elemente für die angegebene Spalte im aktuellen Pane zurück. Geht nur im alten Pane!
        /// </summary>
        public List<string> GetAnyColumnList(bool onlySelected, int column=1)
        {
            // Only the old selection has the spreadsheet grid read below.
            if (_ffPaneName == "F_ISR" && _application.isNewSelectionAvailable())
            {
                throw new NotImplementedException("Only possible with old Selection");
            }

            // The spreadsheet control behind the pane; its Row and Col properties choose the cell
            // that Text and the actions refer to.
            FPUSpreadADO.fpSpread list = m_oFFPane.list;

            // set default value
            list.Col = 1;
            // The cursor is set to the first cell before the multi-selection is read.
            list.Row = 1;

            try
            {
                //List values
                List<string> listItems = new List<string>();

                int numMaxRows = list.MaxRows;
                int numActualRow = 0;

                // Loads the current multi-selection so GetMultiSelItem can walk it.
                list.Action = FPUSpreadADO.ActionConstants.ActionGetMultiSelection;

                // Rows are one-based; MaxRows caps the loop even when walking only the selected
                // rows.
                for (int row = 1; row <= numMaxRows; row++)
                {
                    list.Row = row;
                    list.Col = column;

                    // In selected mode the loop counter only limits the walk; the row actually
                    // read comes from GetMultiSelItem.
                    if (onlySelected)
                    {
                        // Given the previous selected row (0 at the start), this returns the next
                        // selected row, or -1 when no more are selected.
                        numActualRow = list.GetMultiSelItem(numActualRow);

                        if (numActualRow == -1)
                        {
                            break;
                        }

                        list.Row = numActualRow;
                        // Reads the cell in the requested column of that selected row.
                        listItems.Add(list.Text);
                    }
                    else
                    {
                        listItems.Add(list.Text);
                    }
                }

                return listItems;
            }
            catch (Exception ex)
            {
                // Any grid error is wrapped with the original as inner exception.
                throw new Exception("Fehler beim Laden der ausgewählten Listeneinträge", ex);
            }
        }

        /// <summary>
        /// Gibt eine Liste aller DSNs im aktuellen Pane zurück. Geht Pane-übergreifend!
        /// </summary>
        public List<string> GetDsnList(bool onlySelected)
        {
            // In the selection pane DSNs are read from column 13; other panes keep them in column
            // 1.
            if (_ffPaneName == "F_ISR")
            {
                return GetAnyColumnList(onlySelected, selectionColumnInquiryDsn);
            }
            else
            {
                return GetAnyColumnList(onlySelected);
            }
        }

        #endregion

        /// <summary>
        /// Löscht eine aktuelle Zeile 
        /// </summary>
        public void DeleteRow(T entity, int idx = 0)
        {
            // Row deletion works only on the old spreadsheet grid.
            if (_ffPaneName == "F_ISR" && _application.isNewSelectionAvailable())
            {
                throw new NotImplementedException("Only possible with old Selection");
            }

            FPUSpreadADO.fpSpread list = m_oFFPane.list;
            // Column 1 holds the row DSN that the search compares.
            list.Col = 1;

            // Without a row index the grid is searched for the row whose DSN equals the entity's
            // DSN.
            if (idx <= 0)
            {
                for (int row = 1; row <= list.MaxRows; row++)
                {
                    list.Row = row;

                    Guid dsn = Guid.Empty;
                    // Cells that are not GUIDs are skipped; TryParse also accepts the braced form.
                    // Only the first matching row is deleted, and no match leaves the grid
                    // unchanged.
                    if (Guid.TryParse(list.Text, out dsn) && dsn == GetGuidFromModel(entity))
                    {
                        list.Action = FPUSpreadADO.ActionConstants.ActionDeleteRow;
                        return;
                    }
                }
            }
            else
            {
                // With a positive index that row is deleted without checking its DSN.
                list.Row = idx;
                list.Action = FPUSpreadADO.ActionConstants.ActionDeleteRow;
            }
        }


        /// <summary>
        /// Wählt in der FF-Liste eine bestimmt Zeile aus
        /// </summary>
        /// <param name="idx">Zeilenindex</param>
        public void SelectRow(T entity, int idx = 0)
        {
            if (_ffPaneName == "F_ISR" && _application.isNewSelectionAvailable())
            {
                throw new NotImplementedException("Only possible with old Selection");
            }

            FPUSpreadADO.fpSpread list = m_oFFPane.list;
            list.Col = 1;

            // A given index, or a missing entity, selects the row at idx directly; otherwise the
            // row is found by DSN.
            if (entity == null || idx > 0)
            {
                list.Row = idx;
                list.SelModeSelected = true;
            }
            else
            {
                // Scans rows top to bottom and marks the first one whose DSN matches; without a
                // match nothing is selected.
                for (int row = 1; row <= list.MaxRows; row++)
                {
                    list.Row = row;

                    Guid dsn = Guid.Empty;
                    if (Guid.TryParse(list.Text, out dsn) && dsn == GetGuidFromModel(entity))
                    {
                        list.SelModeSelected = true;
                        return;
                    }
                }
                return;
            }

            // Reached only from the index branch, so the row set there gets marked.
            list.SelModeSelected = true;
        }


        /// <summary>
        /// Gett direkt zu einer DSN
        /// </summary>
        /// <param name="entity"></param>
        public void SelectAndShowRow(T entity)
        {
            // Needs the old grid, because SelectRow below works on it.
            if (_ffPaneName == "F_ISR" && _application.isNewSelectionAvailable())
            {
                throw new NotImplementedException("Only possible with old Selection");
            }

            // Cursor auf DSN setzen
            m_oFFPane.FindDsn(GetGuidFromModel(entity).ToString("B"));

            // Zeile selektieren
            SelectRow(entity);

            //  anzeigen
            Show();
        }

        /// <summary>
        /// Zeigt ein Pane <para/>
        /// produziert einen Listenfehler wenn nix drin ist <para/>
        /// kann ignoriert werden
        /// </summary>
        public void Show()
        {
            // Passes straight through to the pane's own Show.
            m_oFFPane.Show();
        }

        /// <summary>
        /// Zeigt ein Pane und filter nach der angegebenen DSN
        /// </summary>
        /// <param name="dsn"></param>
        public void Show(Guid dsn)
        {
            // A single DSN becomes a one-item list, so the IN filter below is used.
            Show(new List<Guid> { dsn });
        }

        /// <summary>
        /// Zeigt ein Pane und filtert nach den angegebenen Entitäten
        /// </summary>
        /// <param name="entity"></param>
        public void Show(T entity)
        {
            // Entities that are not MainBaseModel give Guid.Empty, which produces a filter on the
            // empty GUID.
            Show(GetGuidFromModel(entity));
        }

        /// <summary>
        /// Zeigt ein Pane und filtert nach den angegebenen DSNs
        /// </summary>
        /// <param name="dsns"></param>
        public void Show(IEnumerable<Guid> dsns)
        {
            // A null list is treated like an empty one and ends in the filter that matches
            // nothing.
            dsns = dsns ?? new List<Guid>();

            // Each GUID is quoted in braced form, for example '{…}', for the IN list.
            var dsnsForUse = dsns.Select(dsn => string.Format("'{0}'", dsn.ToString("B"))).ToArray();
            if (dsnsForUse.Any())
            {
                // For F_AD and two DSNs the filter reads "AD.Dsn in ('{…}', '{…}')".
                m_oFFPane.Find(string.Format("{0}.Dsn in ({1})", _paneToTable[_ffPaneName], string.Join(", ", dsnsForUse)));
            }
            else
            {
                // An always-false condition, so the pane shows no rows instead of keeping its
                // previous filter.
                m_oFFPane.Find("0=1");
            }

            // The pane is shown after the filter is applied.
            Show();
        }

        /// <summary>
        /// Zeigt ein Pane und filtert nach der angegeben Entitäten
        /// </summary>
        /// <param name="entities"></param>
        public void Show(IEnumerable<T> entities)
        {
            // Each entity is reduced to its DSN and passed to the GUID overload.
            Show(entities.Select(entity => GetGuidFromModel(entity)));
        }




        #region helper

        /// <summary>
        /// Reads a column from the new selection's API list, always from the application's
        /// selection pane, not this instance's pane.
        /// </summary>
        private List<string> GetFF14ISR_Col(int column)
        {
            Func<int, string> retrieveColumn;

            List<string> list = new List<string>();

            FFSelectionApiList selectionList = Dev.Application.Pane<Selection>().Control<ctlISR>().FFSelectionApiList;

            // A missing or empty API list gives an empty result.
            if (selectionList == null || selectionList.Count == 0)
            {
                return list;
            }

            // Only columns 1 and 14 map to API fields; any other column returns the empty list.
            switch (column)
            {
                case selectionColumnExposeType:
                    retrieveColumn = (i) => { return selectionList.GetListItemByIndex(i).DocumentType.ToString(); };
                    break;
                case selectionColumnEstateDsn:
                    // Estate DSNs are formatted in braced "B" form, like the DSN strings the grid
                    // gives.
                    retrieveColumn = (i) => { return selectionList.GetListItemByIndex(i).EstateDSN.ToString("B"); };
                    break;
                default:
                    return list;
            }

            // Reads index 0 to Count-1 in order, one string per entry.
            list.AddRange(Enumerable.Range(0, selectionList.Count).Select(i => retrieveColumn(i)));

            return list;
        }

        /// <summary>
        /// Only models derived from MainBaseModel carry a DSN; all others give Guid.Empty.
        /// </summary>
        internal Guid GetGuidFromModel(T model)
        {
            if (model is MainBaseModel)
            {
                // The generic value is cast through object, because T cannot be cast to
                // MainBaseModel directly.
                return ((MainBaseModel)(object)model).DSN;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Builds an Activity pane for the reminder list: the constructor first binds F_AKT, then
        /// the name and the pane object are both replaced with F_VOR.
        /// </summary>
        internal static FFPane<Activity> CreateReminderPane(dynamic app)
        {
            string paneName = "F_VOR";

            FFPane<Activity> pane = new FFPane<Activity>(app);
            pane._ffPaneName = paneName;
            // The pane object has to be fetched again; otherwise calls would still go to F_AKT
            // while Name reports F_VOR.
            pane.m_oFFPane = app.Panes(paneName);

            return pane;
        }

        /// <summary>
        /// Loads one model through the DAL for T by type name; a null or empty DSN, or a type name
        /// not in the switch, gives null, which becomes default(T). The lazy flag is not read.
        /// </summary>
        private T GetById(string dsn, bool lazy = true)
        {
            dynamic result = null;

            if (!string.IsNullOrEmpty(dsn))
            {
                switch (typeof(T).Name)
                {
                    case "Address":
                        // new Guid throws on text that is not a GUID; the braced form is accepted.
                        result = Dev.Dal.Address.GetById(new Guid(dsn));
                        break;

                    case "Estate":
                        result = Dev.Dal.Estate.GetById(new Guid(dsn));
                        break;

                    case "Activity":
                        result = Dev.Dal.Activity.GetById(new Guid(dsn));
                        break;

                    case "Project":
                        result = Dev.Dal.Project.GetById(new Guid(dsn));
                        break;

                    case "Inquiry":
                        result = Dev.Dal.Inquiry.GetById(new Guid(dsn));
                        break;

                    case "Document":
                        result = Dev.Dal.Document.GetById(new Guid(dsn));
                        break;

                    case "Contract":
                        result = Dev.Dal.Contract.GetById(new Guid(dsn));
                        break;

                    case "Details":
                        result = Dev.Dal.AddressDetails.GetById(new Guid(dsn));
                        break;

                    case "Selection":
                        // The new selection has no DAL lookup here, so it is refused.
                        if (_application.isNewSelectionAvailable())
                        {
                            throw new NotImplementedException("Use Pane<Selection>().Control().ToISRControl().FFSelectionApiList");
                        }

                        // In the old selection the value is handed with the pane to
                        // SelectionDao.GetByRowNr instead of being parsed as a GUID.
                        result = SelectionDao.GetByRowNr(dsn, m_oFFPane);
                        break;
                }
            }

            return result;
        }
        #endregion

    }

}

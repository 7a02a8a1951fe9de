// Stand-in for the FPUSpreadADO COM library of the desktop host (its spread-sheet list control), used
// so this project builds and its code runs under Mono. It is NOT the real library: a plain in-memory
// grid of cell texts with row selection, holding only the members that com.belterel.dev uses
// (FFPane.cs, SelectionDao.cs). The enum's numeric values are the stand-in's own.

using System.Collections.Generic;

namespace FPUSpreadADO
{
    /// <summary>Actions run by setting <see cref="fpSpread.Action"/>.</summary>
    public enum ActionConstants
    {
        /// <summary>Refreshes the multi-selection; the stand-in keeps it up to date already, so nothing happens.</summary>
        ActionGetMultiSelection,
        /// <summary>Removes the row <see cref="fpSpread.Row"/>; later rows move up and MaxRows drops by one.</summary>
        ActionDeleteRow,
    }

    /// <summary>A grid of cell texts addressed by the 1-based cursor <see cref="Col"/>/<see cref="Row"/>.</summary>
    public class fpSpread
    {
        private readonly Dictionary<(int Col, int Row), string> _cells = new Dictionary<(int Col, int Row), string>();
        private readonly SortedSet<int> _selectedRows = new SortedSet<int>();
        private ActionConstants _action;

        /// <summary>Current column (1-based).</summary>
        public int Col { get; set; }

        /// <summary>Current row (1-based).</summary>
        public int Row { get; set; }

        /// <summary>Number of rows in the list.</summary>
        public int MaxRows { get; set; }

        /// <summary>Text of the cell at Col/Row; "" when never set.</summary>
        public string Text
        {
            get => _cells.TryGetValue((Col, Row), out string t) ? t : string.Empty;
            set => _cells[(Col, Row)] = value ?? string.Empty;
        }

        /// <summary>Whether the row <see cref="Row"/> is selected; setting it selects or unselects that row.</summary>
        public bool SelModeSelected
        {
            get => _selectedRows.Contains(Row);
            set
            {
                if (value)
                    _selectedRows.Add(Row);
                else
                    _selectedRows.Remove(Row);
            }
        }

        /// <summary>Setting it runs the action on the current cursor (see <see cref="ActionConstants"/>).</summary>
        public ActionConstants Action
        {
            get => _action;
            set
            {
                _action = value;
                if (value == ActionConstants.ActionDeleteRow)
                    DeleteRow(Row);
            }
        }

        /// <summary>The first selected row after <paramref name="SelPrev"/> (0 to start), or -1 when there is none.</summary>
        public int GetMultiSelItem(int SelPrev)
        {
            foreach (int r in _selectedRows)
                if (r > SelPrev)
                    return r;
            return -1;
        }

        /// <summary>Whether the cell lies in a selected row (selection is by whole rows).</summary>
        public bool IsCellSelected(int Col, int Row) => _selectedRows.Contains(Row);

        private void DeleteRow(int row)
        {
            if (row < 1 || row > MaxRows)
                return;
            var moved = new Dictionary<(int Col, int Row), string>();
            foreach (var cell in _cells)
            {
                if (cell.Key.Row < row)
                    moved[cell.Key] = cell.Value;
                else if (cell.Key.Row > row)
                    moved[(cell.Key.Col, cell.Key.Row - 1)] = cell.Value;
            }
            _cells.Clear();
            foreach (var cell in moved)
                _cells[cell.Key] = cell.Value;

            var selected = new List<int>(_selectedRows);
            _selectedRows.Clear();
            foreach (int r in selected)
                if (r != row)
                    _selectedRows.Add(r < row ? r : r - 1);
            MaxRows--;
        }
    }
}

// Stand-in for the ADODB COM library of Windows (ActiveX Data Objects), used so this project builds
// and its code runs under Mono. It is NOT the real library: a small disconnected, in-memory Recordset
// with only the members that the code of com.belterel.dev calls (see RecordsetBridge.cs).
// It cannot run SQL: Open only accepts a recordset built with Fields.Append.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace ADODB
{
    /// <summary>A set of records with a current record, as the callers use it.</summary>
    public interface Recordset
    {
        /// <summary>The columns; before Open, Fields.Append defines them.</summary>
        Fields Fields { get; }

        /// <summary>A <see cref="FilterGroupEnum"/> value; setting it moves to the first visible record.</summary>
        object Filter { get; set; }

        /// <summary>The <see cref="RecordStatusEnum"/> value of the current record, as int.</summary>
        int Status { get; }

        /// <summary>True when there is no current record (past the last visible one, or none visible).</summary>
        bool EOF { get; }

        /// <summary>Number of records visible through the current Filter.</summary>
        int RecordCount { get; }

        /// <summary>Opens the recordset on the appended fields. Source must be Missing.Value or null.</summary>
        void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options);

        /// <summary>Adds a record (status adRecNew, all values DBNull) and makes it current.</summary>
        void AddNew();

        /// <summary>Accepts all pending changes: new and modified records become unmodified, deleted ones go.</summary>
        void UpdateBatch();

        void MoveFirst();

        void MoveNext();
    }

    /// <summary>The creatable in-memory implementation of <see cref="Recordset"/>.</summary>
    public class RecordsetClass : Recordset
    {
        private sealed class Record
        {
            public object[] Values;
            public object[] Originals;
            public RecordStatusEnum State;
        }

        private readonly List<Record> _records = new List<Record>();
        private readonly Fields _fields;
        private Record _current;
        private bool _open;
        private FilterGroupEnum _filter = FilterGroupEnum.adFilterNone;

        public RecordsetClass()
        {
            _fields = new Fields(this);
        }

        public Fields Fields => _fields;

        public object Filter
        {
            get => _filter;
            set
            {
                if (value is string)
                    throw new NotSupportedException("The ADODB stand-in supports only FilterGroupEnum filters, not criteria strings.");
                int v = value == null ? 0 : Convert.ToInt32(value);
                if (v != (int)FilterGroupEnum.adFilterNone && v != (int)FilterGroupEnum.adFilterPendingRecords)
                    throw new NotSupportedException("The ADODB stand-in does not support filter " + value + ".");
                _filter = (FilterGroupEnum)v;
                if (_open)
                    _current = FirstVisible();
            }
        }

        public int Status => (int)CurrentRecord().State;

        public bool EOF => EnsureOpen() && _current == null;

        public int RecordCount
        {
            get
            {
                EnsureOpen();
                int n = 0;
                foreach (Record r in _records)
                    if (IsVisible(r))
                        n++;
                return n;
            }
        }

        public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options)
        {
            if (_open)
                throw new InvalidOperationException("Operation is not allowed when the object is open.");
            if (Source != null && !(Source is Missing))
                throw new NotSupportedException("The ADODB stand-in cannot run a query; open it on appended fields with Missing.Value as Source.");
            if (_fields.Count == 0)
                throw new InvalidOperationException("The recordset has no fields to open on.");
            _open = true;
            _current = FirstVisible();
        }

        public void AddNew()
        {
            EnsureOpen();
            int n = _fields.Count;
            var r = new Record { Values = new object[n], Originals = new object[n], State = RecordStatusEnum.adRecNew };
            for (int i = 0; i < n; i++)
                r.Values[i] = r.Originals[i] = DBNull.Value;
            _records.Add(r);
            _current = r;
        }

        public void UpdateBatch()
        {
            EnsureOpen();
            _records.RemoveAll(r => r.State == RecordStatusEnum.adRecDeleted);
            foreach (Record r in _records)
            {
                r.Originals = (object[])r.Values.Clone();
                r.State = RecordStatusEnum.adRecUnmodified;
            }
            if (_current != null && (!_records.Contains(_current) || !IsVisible(_current)))
                _current = null;
        }

        public void MoveFirst()
        {
            EnsureOpen();
            _current = FirstVisible();
        }

        public void MoveNext()
        {
            EnsureOpen();
            if (_current == null)
                throw new InvalidOperationException("Either BOF or EOF is True, or the current record has been deleted.");
            int i = _records.IndexOf(_current) + 1;
            while (i < _records.Count && !IsVisible(_records[i]))
                i++;
            _current = i < _records.Count ? _records[i] : null;
        }

        internal bool IsOpen => _open;

        internal object GetValue(int ordinal, bool original)
        {
            Record r = CurrentRecord();
            return original ? r.Originals[ordinal] : r.Values[ordinal];
        }

        internal void SetValue(int ordinal, object value)
        {
            Record r = CurrentRecord();
            if (r.State == RecordStatusEnum.adRecDeleted)
                throw new InvalidOperationException("The current record has been deleted.");
            r.Values[ordinal] = value ?? DBNull.Value;
            if (r.State == RecordStatusEnum.adRecUnmodified)
                r.State = RecordStatusEnum.adRecModified;
        }

        private bool IsVisible(Record r) =>
            _filter == FilterGroupEnum.adFilterNone || r.State != RecordStatusEnum.adRecUnmodified;

        private Record FirstVisible() => _records.Find(IsVisible);

        private Record CurrentRecord()
        {
            EnsureOpen();
            if (_current == null)
                throw new InvalidOperationException("Either BOF or EOF is True, or the current record has been deleted.");
            return _current;
        }

        private bool EnsureOpen() =>
            _open ? true : throw new InvalidOperationException("Operation is not allowed when the object is closed.");
    }

    /// <summary>The columns of a recordset; enumerable, indexable by name (case-insensitive) or ordinal.</summary>
    public class Fields : IEnumerable
    {
        private readonly RecordsetClass _owner;
        private readonly List<Field> _list = new List<Field>();

        internal Fields(RecordsetClass owner)
        {
            _owner = owner;
        }

        internal int Count => _list.Count;

        /// <summary>Field by name (string) or zero-based ordinal (integer).</summary>
        public Field this[object Index]
        {
            get
            {
                int i = Index is string name
                    ? _list.FindIndex(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase))
                    : Convert.ToInt32(Index);
                if (i < 0 || i >= _list.Count)
                    throw new IndexOutOfRangeException("Item cannot be found in the collection corresponding to the requested name or ordinal: " + Index);
                return _list[i];
            }
        }

        /// <summary>Adds a column; only allowed before Open. DefinedSize and Attrib are accepted and not used.</summary>
        public void Append(string Name, DataTypeEnum Type, int DefinedSize, FieldAttributeEnum Attrib)
        {
            if (_owner.IsOpen)
                throw new InvalidOperationException("Fields cannot be appended to an open recordset.");
            if (string.IsNullOrEmpty(Name))
                throw new ArgumentException("A field needs a name.", nameof(Name));
            if (_list.FindIndex(x => string.Equals(x.Name, Name, StringComparison.OrdinalIgnoreCase)) >= 0)
                throw new ArgumentException("A field named " + Name + " already exists.", nameof(Name));
            _list.Add(new Field(_owner, _list.Count, Name, Type));
        }

        public IEnumerator GetEnumerator() => _list.GetEnumerator();
    }

    /// <summary>One column; Value and OriginalValue read the current record of its recordset.</summary>
    public class Field
    {
        private readonly RecordsetClass _owner;
        private readonly int _ordinal;

        internal Field(RecordsetClass owner, int ordinal, string name, DataTypeEnum type)
        {
            _owner = owner;
            _ordinal = ordinal;
            Name = name;
            Type = type;
            Properties = new Properties();
        }

        public string Name { get; }

        /// <summary>The type given at Append.</summary>
        public DataTypeEnum Type { get; }

        /// <summary>Value in the current record (DBNull when not set); setting it marks the record changed.</summary>
        public object Value
        {
            get => _owner.GetValue(_ordinal, false);
            set => _owner.SetValue(_ordinal, value);
        }

        /// <summary>Value of the current record as of the last UpdateBatch (DBNull for a new record).</summary>
        public object OriginalValue => _owner.GetValue(_ordinal, true);

        /// <summary>Field properties: "BASETABLENAME" (default "") and "KEYCOLUMN" (default false).</summary>
        public Properties Properties { get; }
    }

    /// <summary>Named properties of a field, indexable by name (case-insensitive).</summary>
    public class Properties
    {
        private readonly Dictionary<string, Property> _items = new Dictionary<string, Property>(StringComparer.OrdinalIgnoreCase)
        {
            { "BASETABLENAME", new Property(string.Empty) },
            { "KEYCOLUMN", new Property(false) },
        };

        internal Properties() { }

        public Property this[object Index]
        {
            get
            {
                string name = Convert.ToString(Index);
                if (!_items.TryGetValue(name, out Property p))
                    throw new IndexOutOfRangeException("Item cannot be found in the collection corresponding to the requested name or ordinal: " + name);
                return p;
            }
        }
    }

    /// <summary>A settable property value of a field.</summary>
    public class Property
    {
        internal Property(object value) { Value = value; }

        public object Value { get; set; }
    }
}

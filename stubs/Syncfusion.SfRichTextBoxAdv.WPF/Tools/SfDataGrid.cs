// Stand-in for Syncfusion's WPF controls: a data grid whose View lists the rows as records.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using Syncfusion.Data;

namespace Syncfusion.UI.Xaml.Grid
{
    /// <summary>A DataGrid; AllowEditing is the inverse of IsReadOnly.</summary>
    public class SfDataGrid : DataGrid
    {
        public SfDataGrid()
        {
            View = new RecordsView(Items);
        }

        public bool AllowEditing
        {
            get { return !IsReadOnly; }
            set { IsReadOnly = !value; }
        }

        /// <summary>Never null; reads the grid's current items on every access.</summary>
        public RecordsView View { get; }
    }
}

namespace Syncfusion.Data
{
    /// <summary>The rows of a grid, as records.</summary>
    public class RecordsView
    {
        internal RecordsView(ItemCollection items)
        {
            Records = new RecordList(items);
        }

        public RecordList Records { get; }
    }

    /// <summary>
    /// A live list over the grid's items in display order, without the new-row placeholder.
    /// Deleting a row from the ItemsSource lowers Count at once.
    /// </summary>
    public class RecordList : IReadOnlyList<RecordEntry>
    {
        private readonly ItemCollection items;

        internal RecordList(ItemCollection items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count - (Placeholder == NewItemPlaceholderPosition.None ? 0 : 1); }
        }

        public RecordEntry this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
                int offset = Placeholder == NewItemPlaceholderPosition.AtBeginning ? 1 : 0;
                return new RecordEntry(items[index + offset]);
            }
        }

        private NewItemPlaceholderPosition Placeholder
        {
            get { return ((IEditableCollectionView)items).NewItemPlaceholderPosition; }
        }

        public IEnumerator<RecordEntry> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>One row; Data is the item itself (a DataRowView for a DataView source).</summary>
    public class RecordEntry
    {
        internal RecordEntry(object data)
        {
            Data = data;
        }

        public object Data { get; }
    }
}

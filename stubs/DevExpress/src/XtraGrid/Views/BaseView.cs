// Stands in for DevExpress (DevExpress.XtraGrid.Views.Base); written from the admin GUI's calls, not from the vendor's library.
using System;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
    /// <summary>
    /// A view of a grid control's rows. Between BeginInit and EndInit (designer code) the view only
    /// records its settings and lays itself out at EndInit.
    /// </summary>
    public abstract class BaseView : Component, ISupportInitialize
    {
        private int _initCount;

        protected bool IsInitializing => _initCount > 0;

        public void BeginInit()
        {
            _initCount++;
        }

        public void EndInit()
        {
            if (_initCount > 0)
            {
                _initCount--;
            }
            if (_initCount == 0)
            {
                OnEndInit();
            }
        }

        protected virtual void OnEndInit()
        {
        }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    /// <summary>
    /// Tells which row's cell value is changing or has changed; a negative handle is the auto-filter row.
    /// </summary>
    public class CellValueChangedEventArgs : EventArgs
    {
        internal CellValueChangedEventArgs(int rowHandle)
        {
            RowHandle = rowHandle;
        }

        public int RowHandle { get; }
    }

    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    /// <summary>
    /// Raised for each data cell about to be drawn; colours set on <see cref="Appearance"/> are used for
    /// the cell, and <see cref="Cell"/> (a GridCellInfo) holds the editor's drawing information.
    /// </summary>
    public class RowCellCustomDrawEventArgs : EventArgs
    {
        internal RowCellCustomDrawEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance, object cell, string displayText)
        {
            RowHandle = rowHandle;
            Column = column;
            Appearance = appearance;
            Cell = cell;
            DisplayText = displayText;
        }

        public int RowHandle { get; }

        public GridColumn Column { get; }

        public AppearanceObject Appearance { get; }

        public object Cell { get; }

        public string DisplayText { get; }
    }

    public delegate void ValidateRowEventHandler(object sender, ValidateRowEventArgs e);

    /// <summary>
    /// Raised when the focus leaves a row whose values were changed.
    /// </summary>
    public class ValidateRowEventArgs : EventArgs
    {
        internal ValidateRowEventArgs()
        {
        }
    }

    public delegate void RowObjectEventHandler(object sender, RowObjectEventArgs e);

    /// <summary>
    /// Raised after a changed row was validated.
    /// </summary>
    public class RowObjectEventArgs : EventArgs
    {
        internal RowObjectEventArgs()
        {
        }
    }
}

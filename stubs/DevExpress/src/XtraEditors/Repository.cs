// Stands in for DevExpress (DevExpress.XtraEditors.Repository); written from the admin GUI's calls, not from the vendor's library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>
    /// The settings of an editor, shared by a standalone editor and by every cell of a grid column that
    /// uses it (GridColumn.ColumnEdit).
    /// </summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        private string _nullText;

        public bool AutoHeight { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Text shown when the editor holds no value.
        /// </summary>
        public string NullText
        {
            get { return _nullText; }
            set
            {
                _nullText = value;
                OnPropertiesChanged();
            }
        }

        /// <summary>
        /// Creates the drawing information of one cell shown with this item.
        /// </summary>
        public virtual BaseEditViewInfo CreateViewInfo()
        {
            return new BaseEditViewInfo(this);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            OnPropertiesChanged();
        }

        /// <summary>
        /// Raised when a setting changes, so editors using the item show it.
        /// </summary>
        internal event EventHandler PropertiesChanged;

        protected void OnPropertiesChanged()
        {
            PropertiesChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A check box editor; a grid column using it shows check boxes for its Boolean values.
    /// </summary>
    public class RepositoryItemCheckEdit : RepositoryItem
    {
    }

    /// <summary>
    /// A text editor with buttons; pressing one raises <see cref="ButtonClick"/>.
    /// </summary>
    public class RepositoryItemButtonEdit : RepositoryItem
    {
        private TextEditStyles _textEditStyle;

        public RepositoryItemButtonEdit()
            : this(ButtonPredefines.Ellipsis)
        {
        }

        internal RepositoryItemButtonEdit(ButtonPredefines defaultButtonKind)
        {
            Buttons = new EditorButtonCollection(new EditorButton(defaultButtonKind));
        }

        public EditorButtonCollection Buttons { get; }

        public TextEditStyles TextEditStyle
        {
            get { return _textEditStyle; }
            set
            {
                _textEditStyle = value;
                OnPropertiesChanged();
            }
        }

        public event ButtonPressedEventHandler ButtonClick;

        public override BaseEditViewInfo CreateViewInfo()
        {
            return new ButtonEditViewInfo(this);
        }

        internal void RaiseButtonClick(object editor, EditorButton button)
        {
            ButtonClick?.Invoke(editor, new ButtonPressedEventArgs(button));
        }
    }

    /// <summary>
    /// A drop-down editor picking a value from a list (DataSource), showing each item's DisplayMember and
    /// taking its ValueMember. For a list of plain values (strings) the member name "Column" stands for
    /// the item itself. Typed text not in the list goes through <see cref="ProcessNewValue"/>.
    /// </summary>
    public class RepositoryItemGridLookUpEdit : RepositoryItemButtonEdit
    {
        private object _dataSource;
        private string _displayMember;
        private string _valueMember;
        private bool _autoComplete = true;

        public RepositoryItemGridLookUpEdit()
            : base(ButtonPredefines.Combo)
        {
        }

        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                OnPropertiesChanged();
            }
        }

        public string DisplayMember
        {
            get { return _displayMember; }
            set
            {
                _displayMember = value;
                OnPropertiesChanged();
            }
        }

        public string ValueMember
        {
            get { return _valueMember; }
            set
            {
                _valueMember = value;
                OnPropertiesChanged();
            }
        }

        /// <summary>
        /// How typed text narrows the drop-down list.
        /// </summary>
        public PopupFilterMode PopupFilterMode { get; set; }

        /// <summary>
        /// Whether typing completes the text from the list.
        /// </summary>
        public bool AutoComplete
        {
            get { return _autoComplete; }
            set
            {
                _autoComplete = value;
                OnPropertiesChanged();
            }
        }

        /// <summary>
        /// The grid view describing the drop-down list; the stand-in's list shows the display text only.
        /// </summary>
        public GridView View { get; set; }

        public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }

        /// <summary>
        /// Delay in milliseconds of a buffered value change.
        /// </summary>
        public int EditValueChangedDelay { get; set; }

        public event ProcessNewValueEventHandler ProcessNewValue;

        /// <summary>
        /// The items of the data source as (value, display text) pairs, read afresh on every call.
        /// </summary>
        internal IEnumerable<KeyValuePair<object, string>> GetItems()
        {
            var list = ListBindingHelper.GetList(_dataSource) as IEnumerable;
            if (list == null)
            {
                yield break;
            }
            foreach (var item in list)
            {
                yield return new KeyValuePair<object, string>(GetMember(item, _valueMember), Convert.ToString(GetMember(item, _displayMember), CultureInfo.CurrentCulture));
            }
        }

        /// <summary>
        /// The display text of a value: its list item's text, or the value itself when it is not listed.
        /// </summary>
        internal string GetDisplayText(object value)
        {
            if (string.Equals(_displayMember, _valueMember))
            {
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            foreach (var item in GetItems())
            {
                if (Equals(item.Key, value))
                {
                    return item.Value;
                }
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Finds the value whose display text is <paramref name="text"/> (ignoring case).
        /// </summary>
        internal bool TryFindValue(string text, out object value)
        {
            foreach (var item in GetItems())
            {
                if (string.Equals(item.Value, text, StringComparison.CurrentCultureIgnoreCase))
                {
                    value = item.Key;
                    return true;
                }
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Raises <see cref="ProcessNewValue"/> for typed text; true when a handler took it.
        /// </summary>
        internal bool RaiseProcessNewValue(object editor, string text)
        {
            var args = new ProcessNewValueEventArgs(text);
            ProcessNewValue?.Invoke(editor, args);
            return args.Handled;
        }

        private static object GetMember(object item, string member)
        {
            if (item == null || string.IsNullOrEmpty(member))
            {
                return item;
            }
            var property = TypeDescriptor.GetProperties(item).Find(member, true);
            return property != null ? property.GetValue(item) : item;
        }
    }
}

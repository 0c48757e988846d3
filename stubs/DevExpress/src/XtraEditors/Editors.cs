// Stands in for DevExpress (DevExpress.XtraEditors); written from the admin GUI's calls, not from the vendor's library.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// How typed text narrows a lookup editor's drop-down list.
    /// </summary>
    public enum PopupFilterMode
    {
        StartsWith,
        Contains
    }

    /// <summary>
    /// An editor; a grid's active (in-place) editor is one of these.
    /// </summary>
    public class BaseEdit : Control
    {
    }

    /// <summary>
    /// A button editor. The grid makes one the active editor of a button cell while its button is pressed.
    /// </summary>
    public class ButtonEdit : BaseEdit
    {
        internal ButtonEdit(RepositoryItemButtonEdit properties)
        {
            Properties = properties;
        }

        public RepositoryItemButtonEdit Properties { get; }
    }

    /// <summary>
    /// A combo box picking its value (<see cref="EditValue"/>) from <see cref="Properties"/>' list. Typed
    /// text that is not in the list is offered to <see cref="ProcessNewValue"/> when the box is left; the
    /// typed text stays in <see cref="Control.Text"/> either way.
    /// </summary>
    public class GridLookUpEdit : ComboBox
    {
        private readonly List<object> _values = new List<object>();
        private RepositoryItemGridLookUpEdit _properties;
        private object _editValue;
        private string _shownText;

        public GridLookUpEdit()
        {
            Properties = new RepositoryItemGridLookUpEdit();
        }

        public RepositoryItemGridLookUpEdit Properties
        {
            get { return _properties; }
            internal set
            {
                if (_properties != null)
                {
                    _properties.PropertiesChanged -= OnPropertiesChanged;
                }
                _properties = value;
                _properties.PropertiesChanged += OnPropertiesChanged;
                ApplyProperties();
            }
        }

        /// <summary>
        /// The selected value; setting a value not in the list (or null) shows the null text.
        /// </summary>
        public object EditValue
        {
            get { return _editValue; }
            set
            {
                _editValue = value;
                ShowEditValue();
            }
        }

        public event ProcessNewValueEventHandler ProcessNewValue
        {
            add { Properties.ProcessNewValue += value; }
            remove { Properties.ProcessNewValue -= value; }
        }

        /// <summary>
        /// True while the list or the text is being set by the editor itself.
        /// </summary>
        internal bool IsLoading { get; private set; }

        /// <summary>
        /// Takes the typed text as the value: a listed text selects its item, empty text clears the value,
        /// and other text is offered to ProcessNewValue. True when the text is now the value.
        /// </summary>
        internal bool CommitText()
        {
            var text = Text;
            object value;
            if (Properties.TryFindValue(text, out value))
            {
                _editValue = value;
                return true;
            }
            if (string.IsNullOrEmpty(text))
            {
                _editValue = null;
                return true;
            }
            var handled = Properties.RaiseProcessNewValue(this, text);
            if (Properties.TryFindValue(text, out value))
            {
                _editValue = value;
                return true;
            }
            if (handled)
            {
                _editValue = text;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Settings may change on a worker thread (a list refilled during discovery); the editor shows them
        /// on its own thread.
        /// </summary>
        private void OnPropertiesChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action)ApplyProperties);
            }
            else
            {
                ApplyProperties();
            }
        }

        private void ApplyProperties()
        {
            DropDownStyle = _properties.TextEditStyle == TextEditStyles.DisableTextEditor ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            AutoCompleteSource = AutoCompleteSource.ListItems;
            AutoCompleteMode = _properties.AutoComplete && DropDownStyle == ComboBoxStyle.DropDown ? AutoCompleteMode.SuggestAppend : AutoCompleteMode.None;
            ShowEditValue();
        }

        /// <summary>
        /// Fills the list from the data source, keeping the items that match <paramref name="filter"/>
        /// (all items when none matches).
        /// </summary>
        private void LoadItems(string filter)
        {
            IsLoading = true;
            try
            {
                var text = Text;
                BeginUpdate();
                Items.Clear();
                _values.Clear();
                var items = _properties.GetItems().ToList();
                if (!items.Any(item => PopupListFilter.Matches(item.Value, filter, _properties.PopupFilterMode)))
                {
                    filter = null;
                }
                foreach (var item in items)
                {
                    if (PopupListFilter.Matches(item.Value, filter, _properties.PopupFilterMode))
                    {
                        Items.Add(item.Value);
                        _values.Add(item.Key);
                    }
                }
                EndUpdate();
                if (DropDownStyle == ComboBoxStyle.DropDown)
                {
                    Text = text;
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void ShowEditValue()
        {
            LoadItems(null);
            IsLoading = true;
            try
            {
                var index = _values.IndexOf(_editValue);
                if (_editValue == null || index < 0)
                {
                    SelectedIndex = -1;
                    Text = _properties.NullText ?? string.Empty;
                }
                else
                {
                    SelectedIndex = index;
                }
            }
            finally
            {
                IsLoading = false;
            }
            _shownText = Text;
        }

        /// <summary>
        /// Shows <paramref name="text"/> as the editor's own text (not typed by the user).
        /// </summary>
        internal void ShowText(string text)
        {
            IsLoading = true;
            try
            {
                Text = text;
            }
            finally
            {
                IsLoading = false;
            }
            _shownText = Text;
        }

        /// <summary>
        /// The list is read afresh when it drops down, narrowed to the text the user typed.
        /// </summary>
        protected override void OnDropDown(EventArgs e)
        {
            object value;
            LoadItems(Text == _shownText || Properties.TryFindValue(Text, out value) ? null : Text);
            base.OnDropDown(e);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (!IsLoading && SelectedIndex >= 0 && SelectedIndex < _values.Count)
            {
                _editValue = _values[SelectedIndex];
            }
            base.OnSelectedIndexChanged(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            object value;
            if (!IsLoading && Properties.TryFindValue(Text, out value))
            {
                _editValue = value;
            }
            base.OnTextChanged(e);
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            CommitText();
            base.OnValidating(e);
        }
    }

    /// <summary>
    /// A label whose colour and alignment come from <see cref="Appearance"/>.
    /// </summary>
    public class LabelControl : Label
    {
        public LabelControl()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += (sender, e) => ApplyAppearance();
        }

        public AppearanceObject Appearance { get; }

        private void ApplyAppearance()
        {
            if (!Appearance.ForeColor.IsEmpty)
            {
                ForeColor = Appearance.ForeColor;
            }
            if (!Appearance.BackColor.IsEmpty)
            {
                BackColor = Appearance.BackColor;
            }
            switch (Appearance.TextOptions.HAlignment)
            {
                case HorzAlignment.Far:
                    TextAlign = ContentAlignment.MiddleRight;
                    break;
                case HorzAlignment.Center:
                    TextAlign = ContentAlignment.MiddleCenter;
                    break;
                default:
                    TextAlign = ContentAlignment.MiddleLeft;
                    break;
            }
        }
    }
}

// Stands in for DevExpress (DevExpress.XtraEditors.Controls); written from the admin GUI's calls, not from the vendor's library.
using System;
using System.Collections.ObjectModel;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// What an editor button shows: a caption or glyph, an ellipsis, or a drop-down arrow.
    /// </summary>
    public enum ButtonPredefines
    {
        Glyph,
        Ellipsis,
        Combo
    }

    /// <summary>
    /// Whether the text box of an editor takes typed text.
    /// </summary>
    public enum TextEditStyles
    {
        Standard,
        DisableTextEditor
    }

    /// <summary>
    /// When an editor reports a changed value: at once, or buffered for a delay.
    /// </summary>
    public enum EditValueChangedFiringMode
    {
        Default,
        Buffered
    }

    /// <summary>
    /// A button of a button editor.
    /// </summary>
    public class EditorButton
    {
        public EditorButton()
            : this(ButtonPredefines.Ellipsis)
        {
        }

        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
        }

        public ButtonPredefines Kind { get; set; }

        /// <summary>
        /// Text drawn on the button; a button with a caption fills its cell in the grid.
        /// </summary>
        public virtual string Caption { get; set; }

        /// <summary>
        /// The text drawn for the button's kind when it has no caption.
        /// </summary>
        internal string KindText
        {
            get
            {
                switch (Kind)
                {
                    case ButtonPredefines.Ellipsis:
                        return "...";
                    case ButtonPredefines.Combo:
                        return "\u25BC";
                    default:
                        return string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// The buttons of a button editor. A new editor holds one default button, which the first added
    /// button(s) replace (designer code adds the full list).
    /// </summary>
    public class EditorButtonCollection : Collection<EditorButton>
    {
        private EditorButton _defaultButton;

        internal EditorButtonCollection(EditorButton defaultButton)
        {
            _defaultButton = defaultButton;
            Add(defaultButton);
        }

        public void AddRange(EditorButton[] buttons)
        {
            foreach (var button in buttons)
            {
                Add(button);
            }
        }

        protected override void InsertItem(int index, EditorButton item)
        {
            if (_defaultButton != null && !ReferenceEquals(item, _defaultButton))
            {
                Remove(_defaultButton);
                _defaultButton = null;
                index = Count;
            }
            base.InsertItem(index, item);
        }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    /// <summary>
    /// Tells which editor button was pressed.
    /// </summary>
    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button)
        {
            Button = button;
        }

        public EditorButton Button { get; }
    }

    public delegate void ProcessNewValueEventHandler(object sender, ProcessNewValueEventArgs e);

    /// <summary>
    /// Raised when a lookup editor holds typed text that is not in its list. The typed text is taken as
    /// the new value only when a handler sets <see cref="Handled"/> or adds the text to the list.
    /// </summary>
    public class ProcessNewValueEventArgs : EventArgs
    {
        public ProcessNewValueEventArgs(object displayValue)
        {
            DisplayValue = displayValue;
        }

        public object DisplayValue { get; }

        public bool Handled { get; set; }
    }
}

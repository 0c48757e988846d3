// Stands in for DevExpress (DevExpress.Utils); written from the admin GUI's calls, not from the vendor's library.
using System;
using System.Drawing;

namespace DevExpress.Utils
{
    /// <summary>
    /// A yes/no option that can also be left to the control's default.
    /// </summary>
    public enum DefaultBoolean
    {
        Default,
        True,
        False
    }

    /// <summary>
    /// Horizontal text alignment.
    /// </summary>
    public enum HorzAlignment
    {
        Default,
        Near,
        Center,
        Far
    }

    /// <summary>
    /// Colours and text options of a label or grid cell. An empty colour leaves the owner's own colour.
    /// </summary>
    public class AppearanceObject
    {
        private Color _foreColor;
        private Color _backColor;

        public AppearanceObject()
        {
            TextOptions = new TextOptions(OnChanged);
        }

        public Color ForeColor
        {
            get { return _foreColor; }
            set
            {
                _foreColor = value;
                OnChanged();
            }
        }

        public Color BackColor
        {
            get { return _backColor; }
            set
            {
                _backColor = value;
                OnChanged();
            }
        }

        public TextOptions TextOptions { get; }

        /// <summary>
        /// Raised when a colour or text option changes, so the owner can apply it.
        /// </summary>
        internal event EventHandler Changed;

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Text placement of an <see cref="AppearanceObject"/>.
    /// </summary>
    public class TextOptions
    {
        private readonly Action _changed;
        private HorzAlignment _hAlignment;

        internal TextOptions(Action changed)
        {
            _changed = changed;
        }

        public HorzAlignment HAlignment
        {
            get { return _hAlignment; }
            set
            {
                _hAlignment = value;
                _changed();
            }
        }
    }
}

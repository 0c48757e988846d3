// Stands in for DevExpress (DevExpress.XtraEditors.ViewInfo and .Drawing); written from the admin GUI's calls, not from the vendor's library.
using System.Collections.Generic;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.ViewInfo
{
    /// <summary>
    /// What one cell shown with a repository item is drawn from. The grid creates one per cell it draws
    /// and hands it to its CustomDrawCell handlers before drawing.
    /// </summary>
    public class BaseEditViewInfo
    {
        public BaseEditViewInfo(RepositoryItem item)
        {
            Item = item;
        }

        internal RepositoryItem Item { get; }
    }

    /// <summary>
    /// Drawing information of a button editor cell: one entry per button of the item, drawn at the right.
    /// </summary>
    public class ButtonEditViewInfo : BaseEditViewInfo
    {
        private List<EditorButtonObjectInfoArgs> _rightButtons;

        public ButtonEditViewInfo(RepositoryItem item)
            : base(item)
        {
        }

        /// <summary>
        /// The buttons as they will be drawn; a handler may change their captions before drawing.
        /// </summary>
        public List<EditorButtonObjectInfoArgs> RightButtons
        {
            get
            {
                if (_rightButtons == null)
                {
                    _rightButtons = new List<EditorButtonObjectInfoArgs>();
                    var buttonEdit = Item as RepositoryItemButtonEdit;
                    if (buttonEdit != null)
                    {
                        for (var index = 0; index < buttonEdit.Buttons.Count; index++)
                        {
                            _rightButtons.Add(CreateButtonInfo(buttonEdit.Buttons[index], index));
                        }
                    }
                }
                return _rightButtons;
            }
        }

        /// <summary>
        /// Creates the drawing information of the button at <paramref name="index"/>.
        /// </summary>
        protected virtual EditorButtonObjectInfoArgs CreateButtonInfo(EditorButton button, int index)
        {
            return new EditorButtonObjectInfoArgs(button);
        }
    }
}

namespace DevExpress.XtraEditors.Drawing
{
    /// <summary>
    /// Drawing information of one editor button.
    /// </summary>
    public class EditorButtonObjectInfoArgs
    {
        public EditorButtonObjectInfoArgs(EditorButton button)
        {
            Button = button;
        }

        public EditorButton Button { get; }
    }
}

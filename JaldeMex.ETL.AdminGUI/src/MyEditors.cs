/*
 * Provides a DevExpress button-edit repository item whose view info draws its buttons from
 * substitute MyEditorButton objects. The repository item creates
 * MyRepositoryItemButtonEditViewInfo, and that view info gives each button slot a new glyph-kind
 * MyEditorButton with an empty caption in place of the configured button.
 */
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using JaldeMex.ETL.Core;
using System.Windows.Forms;


namespace JaldeMex.ETL.AdminGUI
{
    #region My Editors

    public class MyRepositoryItemButtonEdit : RepositoryItemButtonEdit
    {
        public override BaseEditViewInfo CreateViewInfo()
        {
            return new MyRepositoryItemButtonEditViewInfo(this);
        }
    }

    public class MyRepositoryItemButtonEditViewInfo : ButtonEditViewInfo
    {
        public MyRepositoryItemButtonEditViewInfo(RepositoryItem item)
            : base(item) { }

        protected override EditorButtonObjectInfoArgs CreateButtonInfo(EditorButton button, int index)
        {
            // Only the index is passed on, not the incoming button, so each slot's draw info comes
            // from a fresh glyph button with an empty caption.
            return base.CreateButtonInfo(new MyEditorButton(), index);
        }
    }

    public class MyEditorButton : EditorButton
    {
        public MyEditorButton()
            : this(string.Empty)
        {
        }

        private string myCaption = "";

        public MyEditorButton(string myCaption)
        {
            this.myCaption = myCaption;
            this.Kind = ButtonPredefines.Glyph;
        }

        /// <summary>
        /// The caption lives in myCaption, so reads and writes go to this field rather than to the
        /// base button's caption.
        /// </summary>
        public override string Caption
        {
            get
            {
                return this.myCaption;
            }
            set
            {
                this.myCaption = value;
            }
        }
    }
    #endregion My Editors
}

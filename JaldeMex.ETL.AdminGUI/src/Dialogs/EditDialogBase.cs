using System.Drawing;
using System.Windows.Forms;

namespace JaldeMex.ETL.AdminGUI.Dialogs
{
    /// <summary>
    /// A small modal dialog: labelled input rows above OK and Cancel. OK closes the dialog only
    /// when <see cref="ValidateInput"/> accepts the input.
    /// </summary>
    public class EditDialogBase : Form
    {
        private readonly TableLayoutPanel _rows = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };

        /// <summary>
        /// Creates the dialog with the title <paramref name="title"/>.
        /// </summary>
        protected EditDialogBase(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(460, 200);
            _rows.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            _rows.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            // OK sets the result itself: under Mono a button's DialogResult closes the dialog before
            // its Click handlers run.
            var ok = new Button { Text = "OK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += (sender, e) =>
            {
                if (ValidateInput())
                {
                    DialogResult = DialogResult.OK;
                }
            };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(8) };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(_rows);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Adds a row showing <paramref name="control"/> after the text <paramref name="label"/>
        /// (no label when null).
        /// </summary>
        protected T AddRow<T>(string label, T control) where T : Control
        {
            control.Dock = DockStyle.Fill;
            _rows.Controls.Add(new Label { Text = label ?? string.Empty, AutoSize = true, Anchor = AnchorStyles.Left });
            _rows.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// Checks the input when OK is clicked; a dialog that refuses it tells the user why and
        /// returns false, which keeps it open.
        /// </summary>
        protected virtual bool ValidateInput()
        {
            return true;
        }

        /// <summary>
        /// Tells the user why the input was refused and returns false.
        /// </summary>
        protected bool Refuse(string message)
        {
            MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }
    }
}

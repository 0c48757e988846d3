using System.Windows.Forms;

namespace JaldeMex.ETL.AdminGUI
{
    /// <summary>
    /// Dialog shell that a task's custom editor is docked into; the caller adds the editor and sets
    /// the minimum size before showing it.
    /// </summary>
    public class TaskEditorHost : Form
    {
        #region Private Variables
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion Private Variables

        #region Constructor
        public TaskEditorHost()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region Dispose Override
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            // The components container is only created by the designer, so it can be null here.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion Dispose Override

        #region Designer Generated Code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskEditorHost));
            this.SuspendLayout();
            // 
            // TaskEditorHost
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(583, 470);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "TaskEditorHost";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Task Editor Host";
            this.ResumeLayout(false);
        }
        #endregion Designer Generated Code
    }
}

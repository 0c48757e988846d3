namespace JaldeMex.ETL.AdminGUI
{
    partial class JobManager
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbJobManager = new System.Windows.Forms.GroupBox();
            this.btnDelete = new System.Windows.Forms.Button();
            this.cbJobs = new System.Windows.Forms.ComboBox();
            this.btnNew = new System.Windows.Forms.Button();
            this.btnControl = new System.Windows.Forms.Button();
            this.btnEdit = new System.Windows.Forms.Button();
            this.gbJobDetails = new System.Windows.Forms.GroupBox();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.jobControl = new JaldeMex.ETL.AdminGUI.JobControl();
            this.jobEditor = new JaldeMex.ETL.AdminGUI.JobEditor();
            this.gbJobManager.SuspendLayout();
            this.gbJobDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbJobManager
            // 
            this.gbJobManager.Controls.Add(this.btnDelete);
            this.gbJobManager.Controls.Add(this.cbJobs);
            this.gbJobManager.Controls.Add(this.btnNew);
            this.gbJobManager.Controls.Add(this.btnControl);
            this.gbJobManager.Controls.Add(this.btnEdit);
            this.gbJobManager.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbJobManager.Location = new System.Drawing.Point(0, 0);
            this.gbJobManager.Name = "gbJobManager";
            this.gbJobManager.Size = new System.Drawing.Size(777, 52);
            this.gbJobManager.TabIndex = 0;
            this.gbJobManager.TabStop = false;
            this.gbJobManager.Text = "Job Management";
            // 
            // btnDelete
            // 
            this.btnDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnDelete.Location = new System.Drawing.Point(661, 19);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(75, 23);
            this.btnDelete.TabIndex = 4;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // cbJobs
            // 
            this.cbJobs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbJobs.FormattingEnabled = true;
            this.cbJobs.Location = new System.Drawing.Point(90, 21);
            this.cbJobs.Name = "cbJobs";
            this.cbJobs.Size = new System.Drawing.Size(403, 21);
            this.cbJobs.TabIndex = 1;
            // 
            // btnNew
            // 
            this.btnNew.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnNew.Location = new System.Drawing.Point(9, 19);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(75, 23);
            this.btnNew.TabIndex = 0;
            this.btnNew.Text = "New";
            this.btnNew.UseVisualStyleBackColor = true;
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // btnControl
            // 
            this.btnControl.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnControl.Location = new System.Drawing.Point(580, 19);
            this.btnControl.Name = "btnControl";
            this.btnControl.Size = new System.Drawing.Size(75, 23);
            this.btnControl.TabIndex = 3;
            this.btnControl.Text = "Control";
            this.btnControl.UseVisualStyleBackColor = true;
            this.btnControl.Click += new System.EventHandler(this.btnControl_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnEdit.Location = new System.Drawing.Point(499, 19);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(75, 23);
            this.btnEdit.TabIndex = 2;
            this.btnEdit.Text = "Edit";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // gbJobDetails
            // 
            this.gbJobDetails.Controls.Add(this.btnApply);
            this.gbJobDetails.Controls.Add(this.btnOK);
            this.gbJobDetails.Controls.Add(this.btnCancel);
            this.gbJobDetails.Controls.Add(this.jobControl);
            this.gbJobDetails.Controls.Add(this.jobEditor);
            this.gbJobDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbJobDetails.Location = new System.Drawing.Point(0, 52);
            this.gbJobDetails.Name = "gbJobDetails";
            this.gbJobDetails.Size = new System.Drawing.Size(777, 607);
            this.gbJobDetails.TabIndex = 1;
            this.gbJobDetails.TabStop = false;
            this.gbJobDetails.Text = "Job Details";
            // 
            // btnApply
            // 
            this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnApply.Location = new System.Drawing.Point(534, 578);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 2;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(615, 578);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(696, 578);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // jobControl
            // 
            this.jobControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.jobControl.Location = new System.Drawing.Point(3, 16);
            this.jobControl.Name = "jobControl";
            this.jobControl.Size = new System.Drawing.Size(771, 556);
            this.jobControl.TabIndex = 0;
            // 
            // jobEditor
            // 
            this.jobEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.jobEditor.CurrentJob = null;
            this.jobEditor.Location = new System.Drawing.Point(3, 16);
            this.jobEditor.Name = "jobEditor";
            this.jobEditor.Size = new System.Drawing.Size(771, 556);
            this.jobEditor.TabIndex = 0;
            // 
            // JobManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbJobDetails);
            this.Controls.Add(this.gbJobManager);
            this.Name = "JobManager";
            this.Size = new System.Drawing.Size(777, 659);
            this.gbJobManager.ResumeLayout(false);
            this.gbJobDetails.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbJobManager;
        private System.Windows.Forms.Button btnControl;
        private System.Windows.Forms.Button btnEdit;
        private System.Windows.Forms.GroupBox gbJobDetails;
        private JobEditor jobEditor;
        private JobControl jobControl;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnNew;
        private System.Windows.Forms.ComboBox cbJobs;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Button btnDelete;
    }
}

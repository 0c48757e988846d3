namespace JaldeMex.ETL.AdminGUI
{
    partial class JobControl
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
            this.btnRun = new System.Windows.Forms.Button();
            this.btnUnregister = new System.Windows.Forms.Button();
            this.pnlServiceControl = new System.Windows.Forms.Panel();
            this.lblStopService = new System.Windows.Forms.Label();
            this.lblPauseService = new System.Windows.Forms.Label();
            this.lblStartService = new System.Windows.Forms.Label();
            this.btnStopService = new System.Windows.Forms.Button();
            this.btnPauseService = new System.Windows.Forms.Button();
            this.btnStartService = new System.Windows.Forms.Button();
            this.btnRegister = new System.Windows.Forms.Button();
            this.tcJobControl = new System.Windows.Forms.TabControl();
            System.Windows.Forms.TabPage tpWindowsService = new System.Windows.Forms.TabPage();
            tpWindowsService.SuspendLayout();
            this.pnlServiceControl.SuspendLayout();
            this.tcJobControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // tpWindowsService
            // 
            tpWindowsService.Controls.Add(this.btnRun);
            tpWindowsService.Controls.Add(this.btnUnregister);
            tpWindowsService.Controls.Add(this.pnlServiceControl);
            tpWindowsService.Controls.Add(this.btnRegister);
            tpWindowsService.Location = new System.Drawing.Point(4, 22);
            tpWindowsService.Name = "tpWindowsService";
            tpWindowsService.Padding = new System.Windows.Forms.Padding(3);
            tpWindowsService.Size = new System.Drawing.Size(683, 422);
            tpWindowsService.TabIndex = 0;
            tpWindowsService.Text = "Job Control";
            tpWindowsService.UseVisualStyleBackColor = true;
            // 
            // btnRun
            // 
            this.btnRun.Location = new System.Drawing.Point(212, 12);
            this.btnRun.Name = "btnRun";
            this.btnRun.Size = new System.Drawing.Size(102, 23);
            this.btnRun.TabIndex = 2;
            this.btnRun.Text = "Run Once";
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // btnUnregister
            // 
            this.btnUnregister.Location = new System.Drawing.Point(112, 12);
            this.btnUnregister.Name = "btnUnregister";
            this.btnUnregister.Size = new System.Drawing.Size(94, 23);
            this.btnUnregister.TabIndex = 1;
            this.btnUnregister.Text = "Unregister";
            this.btnUnregister.UseVisualStyleBackColor = true;
            this.btnUnregister.Click += new System.EventHandler(this.btnUnregister_Click);
            // 
            // pnlServiceControl
            // 
            this.pnlServiceControl.Controls.Add(this.lblStopService);
            this.pnlServiceControl.Controls.Add(this.lblPauseService);
            this.pnlServiceControl.Controls.Add(this.lblStartService);
            this.pnlServiceControl.Controls.Add(this.btnStopService);
            this.pnlServiceControl.Controls.Add(this.btnPauseService);
            this.pnlServiceControl.Controls.Add(this.btnStartService);
            this.pnlServiceControl.Location = new System.Drawing.Point(14, 41);
            this.pnlServiceControl.Name = "pnlServiceControl";
            this.pnlServiceControl.Size = new System.Drawing.Size(256, 172);
            this.pnlServiceControl.TabIndex = 4;
            // 
            // lblStopService
            // 
            this.lblStopService.AutoSize = true;
            this.lblStopService.Location = new System.Drawing.Point(73, 112);
            this.lblStopService.Name = "lblStopService";
            this.lblStopService.Size = new System.Drawing.Size(29, 13);
            this.lblStopService.TabIndex = 9;
            this.lblStopService.Text = "Stop";
            // 
            // lblPauseService
            // 
            this.lblPauseService.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.lblPauseService.AutoSize = true;
            this.lblPauseService.Location = new System.Drawing.Point(73, 70);
            this.lblPauseService.Name = "lblPauseService";
            this.lblPauseService.Size = new System.Drawing.Size(37, 13);
            this.lblPauseService.TabIndex = 8;
            this.lblPauseService.Text = "Pause";
            // 
            // lblStartService
            // 
            this.lblStartService.AutoSize = true;
            this.lblStartService.Location = new System.Drawing.Point(73, 28);
            this.lblStartService.Name = "lblStartService";
            this.lblStartService.Size = new System.Drawing.Size(76, 13);
            this.lblStartService.TabIndex = 7;
            this.lblStartService.Text = "Start/Continue";
            // 
            // btnStopService
            // 
            this.btnStopService.Font = new System.Drawing.Font("Webdings", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.btnStopService.ForeColor = System.Drawing.Color.Red;
            this.btnStopService.Location = new System.Drawing.Point(14, 99);
            this.btnStopService.Name = "btnStopService";
            this.btnStopService.Size = new System.Drawing.Size(43, 36);
            this.btnStopService.TabIndex = 5;
            this.btnStopService.Text = "<";
            this.btnStopService.UseVisualStyleBackColor = true;
            this.btnStopService.Click += new System.EventHandler(this.btnStopService_Click);
            // 
            // btnPauseService
            // 
            this.btnPauseService.Font = new System.Drawing.Font("Webdings", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.btnPauseService.Location = new System.Drawing.Point(14, 57);
            this.btnPauseService.Name = "btnPauseService";
            this.btnPauseService.Size = new System.Drawing.Size(43, 36);
            this.btnPauseService.TabIndex = 4;
            this.btnPauseService.Text = ";";
            this.btnPauseService.UseVisualStyleBackColor = true;
            this.btnPauseService.Click += new System.EventHandler(this.btnPauseService_Click);
            // 
            // btnStartService
            // 
            this.btnStartService.Font = new System.Drawing.Font("Webdings", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.btnStartService.ForeColor = System.Drawing.Color.Green;
            this.btnStartService.Location = new System.Drawing.Point(14, 15);
            this.btnStartService.Name = "btnStartService";
            this.btnStartService.Size = new System.Drawing.Size(43, 36);
            this.btnStartService.TabIndex = 3;
            this.btnStartService.Text = "4";
            this.btnStartService.UseVisualStyleBackColor = true;
            this.btnStartService.Click += new System.EventHandler(this.btnStartService_Click);
            // 
            // btnRegister
            // 
            this.btnRegister.Location = new System.Drawing.Point(12, 12);
            this.btnRegister.Name = "btnRegister";
            this.btnRegister.Size = new System.Drawing.Size(94, 23);
            this.btnRegister.TabIndex = 0;
            this.btnRegister.Text = "Register";
            this.btnRegister.UseVisualStyleBackColor = true;
            this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
            // 
            // tcJobControl
            // 
            this.tcJobControl.Controls.Add(tpWindowsService);
            this.tcJobControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcJobControl.Location = new System.Drawing.Point(0, 0);
            this.tcJobControl.Name = "tcJobControl";
            this.tcJobControl.SelectedIndex = 0;
            this.tcJobControl.Size = new System.Drawing.Size(691, 448);
            this.tcJobControl.TabIndex = 0;
            // 
            // JobControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tcJobControl);
            this.Name = "JobControl";
            this.Size = new System.Drawing.Size(691, 448);
            tpWindowsService.ResumeLayout(false);
            this.pnlServiceControl.ResumeLayout(false);
            this.pnlServiceControl.PerformLayout();
            this.tcJobControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl tcJobControl;
        private System.Windows.Forms.Button btnUnregister;
        private System.Windows.Forms.Panel pnlServiceControl;
        private System.Windows.Forms.Label lblStopService;
        private System.Windows.Forms.Label lblPauseService;
        private System.Windows.Forms.Label lblStartService;
        private System.Windows.Forms.Button btnStopService;
        private System.Windows.Forms.Button btnPauseService;
        private System.Windows.Forms.Button btnStartService;
        private System.Windows.Forms.Button btnRegister;
        private System.Windows.Forms.Button btnRun;
    }
}

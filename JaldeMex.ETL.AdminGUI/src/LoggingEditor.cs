/*
 * A WinForms user control for editing a LoggerInfo's settings for five log outputs: a trace file,
 * an error file, a customer file, email over SMTP and the Windows event log. Setting LoggerInfo
 * copies the object's values into the controls. Reading it writes the controls back into that same
 * object before returning it, so the object only holds the user's edits after a get. Each output's
 * Enabled checkbox fires a handler that calls UpdateEnablements, which turns the matching panel of
 * detail fields on or off.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using JaldeMex.ETL.Core;

namespace JaldeMex.ETL.AdminGUI
{
	public class LoggingEditor : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The instance being edited. UpdateLoggerInfoFromForm writes into this object in place
		/// rather than creating a new one, so the caller's reference sees the edits.
		/// </summary>
		private LoggerInfo loggerInfo;
		/// <summary>
		/// Backed only by the data-trace checkbox and never copied to or from LoggerInfo, so a
		/// caller must read and store it separately.
		/// </summary>
		public bool LogDataTrace
		{
			get
			{
				return cbDataTrace.Checked;
			}
			set
			{
				cbDataTrace.Checked = value;
			}
		}
		
		/// <summary>
		/// The getter returns null until an object has been assigned. Assigning null clears the
		/// field but leaves the controls showing the previous object's values.
		/// </summary>
		public LoggerInfo LoggerInfo 
		{ 
			get 
			{ 
				if (loggerInfo != null) 
					UpdateLoggerInfoFromForm();
				return loggerInfo; 
			} 
			set 
			{ 
				loggerInfo = value;
				if (loggerInfo != null)
					UpdateFormFromLoggerInfo();
			} 
		}

		private System.ComponentModel.IContainer components = null;

		public LoggingEditor()
		{
			InitializeComponent();
		}

		#region Control Event Handlers
		/// <summary>
		/// All five checkbox handlers share one body. Each recomputes every panel's enabled state
		/// rather than only its own, so the handlers stay correct whatever order they fire in.
		/// </summary>
		private void cbDebugEnabled_CheckedChanged(object sender, EventArgs e)
		{
			UpdateEnablements();
		}
		private void cbEmailEnabled_CheckedChanged(object sender, EventArgs e)
		{
			UpdateEnablements();
		}
		private void cbErrorEnabled_CheckedChanged(object sender, EventArgs e)
		{
			UpdateEnablements();
		}
		private void cbWindowsEventEnabled_CheckedChanged(object sender, EventArgs e)
		{
			UpdateEnablements();
		}
		private void cbCustomerEnabled_CheckedChanged(object sender, EventArgs e)
		{
			UpdateEnablements();
		}
		#endregion

		

		#region Controlling the form
		/// <summary>
		/// Setting a checkbox to the value it already has raises no CheckedChanged event. The final
		/// UpdateEnablements call therefore keeps the panels in line with the checkboxes even when
		/// no checkbox changed.
		/// </summary>
		private void UpdateFormFromLoggerInfo()
		{
			cbDebugEnabled.Checked = loggerInfo.IsDebugLogEnabled;
			cbErrorEnabled.Checked = loggerInfo.IsErrorLogEnabled;
			cbEmailEnabled.Checked = loggerInfo.IsSMTPNotificationEnabled;
			cbWindowsEventEnabled.Checked = loggerInfo.IsWindowsEventLogEnabled;
			cbCustomerEnabled.Checked = loggerInfo.IsCustomerLogEnabled;

			txtDebugLogFilename.Text = loggerInfo.DebugLogFileLocation;
			// Convert.ToInt32 parses the stored string; a null gives 0, while a non-numeric string
			// throws FormatException. Assigning a value outside the NumericUpDown's
			// Minimum..Maximum (designer defaults 0..100) would throw ArgumentOutOfRangeException, so
			// Maximum is raised to fit a larger stored value before it is assigned.
			SetNumericValue(nudMaxDebugLogSize, loggerInfo.DebugLogMaximumFileSize);
			SetNumericValue(nudMaxDebugLogFiles, loggerInfo.DebugLogNumberOfBackups);

			txtErrorLogFilename.Text = loggerInfo.ErrorLogFileLocation;
			SetNumericValue(nudMaxErrorLogSize, loggerInfo.ErrorLogMaximumFileSize);
			SetNumericValue(nudMaxErrorLogFiles, loggerInfo.ErrorLogNumberOfBackups);

			txtEmailTo.Text = loggerInfo.SMTPDestinationAddress;
			txtEmailFrom.Text = loggerInfo.SMTPSourceAddress;
			txtSMTPServer.Text = loggerInfo.SMTPHostServer;

			txtEventLogName.Text = loggerInfo.WindowsEventLogName;

			txtCustomerLogFilename.Text = loggerInfo.CustomerLogFileLocation;
			SetNumericValue(nudMaxCustomerLogSize, loggerInfo.CustomerLogMaximumFileSize);
			SetNumericValue(nudMaxCustomerLogFiles, loggerInfo.CustomerLogNumberOfBackups);

			UpdateEnablements();
		}
		/// <summary>
		/// Only the upper bound is widened; Minimum is left as it is. For example, a stored "250"
		/// against Maximum 100 first raises Maximum to 250, then sets Value to 250.
		/// </summary>
		private static void SetNumericValue(NumericUpDown nud, string stored)
		{
			decimal value = Convert.ToInt32(stored);
			if (value > nud.Maximum)
				nud.Maximum = value;
			nud.Value = value;
		}
		/// <summary>
		/// The numeric settings go back as strings through decimal.ToString. With the controls'
		/// default of no decimal places, a Value of 250 is stored as "250", which SetNumericValue
		/// can parse again.
		/// </summary>
		private void UpdateLoggerInfoFromForm()
		{
			loggerInfo.IsDebugLogEnabled = cbDebugEnabled.Checked;
			loggerInfo.IsErrorLogEnabled = cbErrorEnabled.Checked;
			loggerInfo.IsCustomerLogEnabled = cbCustomerEnabled.Checked;
			loggerInfo.IsSMTPNotificationEnabled = cbEmailEnabled.Checked;
			loggerInfo.IsWindowsEventLogEnabled = cbWindowsEventEnabled.Checked;

			loggerInfo.DebugLogFileLocation = txtDebugLogFilename.Text;
			loggerInfo.DebugLogMaximumFileSize = nudMaxDebugLogSize.Value.ToString();
			loggerInfo.DebugLogNumberOfBackups = nudMaxDebugLogFiles.Value.ToString();

			loggerInfo.ErrorLogFileLocation = txtErrorLogFilename.Text;
			loggerInfo.ErrorLogMaximumFileSize = nudMaxErrorLogSize.Value.ToString();
			loggerInfo.ErrorLogNumberOfBackups = nudMaxErrorLogFiles.Value.ToString();

			loggerInfo.SMTPDestinationAddress = txtEmailTo.Text;
			loggerInfo.SMTPSourceAddress = txtEmailFrom.Text;
			loggerInfo.SMTPHostServer = txtSMTPServer.Text;

			loggerInfo.WindowsEventLogName = txtEventLogName.Text;

			// The application name is taken from the same text box as the event log name, so both
			// properties always end up equal after a read.
			loggerInfo.WindowsEventApplicationName = txtEventLogName.Text;

			loggerInfo.CustomerLogFileLocation = txtCustomerLogFilename.Text;
			loggerInfo.CustomerLogMaximumFileSize = nudMaxCustomerLogSize.Value.ToString();
			loggerInfo.CustomerLogNumberOfBackups = nudMaxCustomerLogFiles.Value.ToString();
		}
		/// <summary>
		/// Each panel is enabled exactly when its own checkbox is checked. The data-trace checkbox
		/// has no panel and is not affected here.
		/// </summary>
		private void UpdateEnablements()
		{
			pnlDebugLog.Enabled = cbDebugEnabled.Checked;
			pnlEmailLog.Enabled = cbEmailEnabled.Checked;
			pnlErrorLog.Enabled = cbErrorEnabled.Checked;
			pnlWindowsEventLog.Enabled = cbWindowsEventEnabled.Checked;
			pnlCustomerLog.Enabled = cbCustomerEnabled.Checked;
		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components is only disposed when called from Dispose(); on the finalizer path only
			// the base class cleanup runs.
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
			this.gbDebugLog = new System.Windows.Forms.GroupBox();
			this.cbDataTrace = new System.Windows.Forms.CheckBox();
			this.pnlDebugLog = new System.Windows.Forms.Panel();
			this.label18 = new System.Windows.Forms.Label();
			this.nudMaxDebugLogFiles = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.nudMaxDebugLogSize = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.txtDebugLogFilename = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cbDebugEnabled = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pnlErrorLog = new System.Windows.Forms.Panel();
			this.label17 = new System.Windows.Forms.Label();
			this.nudMaxErrorLogFiles = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.nudMaxErrorLogSize = new System.Windows.Forms.NumericUpDown();
			this.label7 = new System.Windows.Forms.Label();
			this.txtErrorLogFilename = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.cbErrorEnabled = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.pnlEmailLog = new System.Windows.Forms.Panel();
			this.txtSMTPServer = new System.Windows.Forms.TextBox();
			this.txtEmailFrom = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.txtEmailTo = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.cbEmailEnabled = new System.Windows.Forms.CheckBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.pnlWindowsEventLog = new System.Windows.Forms.Panel();
			this.txtEventLogName = new System.Windows.Forms.TextBox();
			this.lblEventLogName = new System.Windows.Forms.Label();
			this.cbWindowsEventEnabled = new System.Windows.Forms.CheckBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.pnlCustomerLog = new System.Windows.Forms.Panel();
			this.label16 = new System.Windows.Forms.Label();
			this.nudMaxCustomerLogFiles = new System.Windows.Forms.NumericUpDown();
			this.label13 = new System.Windows.Forms.Label();
			this.nudMaxCustomerLogSize = new System.Windows.Forms.NumericUpDown();
			this.label14 = new System.Windows.Forms.Label();
			this.txtCustomerLogFilename = new System.Windows.Forms.TextBox();
			this.label15 = new System.Windows.Forms.Label();
			this.cbCustomerEnabled = new System.Windows.Forms.CheckBox();
			this.gbDebugLog.SuspendLayout();
			this.pnlDebugLog.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxDebugLogFiles)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxDebugLogSize)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.pnlErrorLog.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxErrorLogFiles)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxErrorLogSize)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.pnlEmailLog.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.pnlWindowsEventLog.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.pnlCustomerLog.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxCustomerLogFiles)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxCustomerLogSize)).BeginInit();
			this.SuspendLayout();
			// 
			// gbDebugLog
			// 
			this.gbDebugLog.Controls.Add(this.cbDataTrace);
			this.gbDebugLog.Controls.Add(this.pnlDebugLog);
			this.gbDebugLog.Controls.Add(this.cbDebugEnabled);
			this.gbDebugLog.Dock = System.Windows.Forms.DockStyle.Top;
			this.gbDebugLog.Location = new System.Drawing.Point(0, 0);
			this.gbDebugLog.Name = "gbDebugLog";
			this.gbDebugLog.Size = new System.Drawing.Size(601, 104);
			this.gbDebugLog.TabIndex = 0;
			this.gbDebugLog.TabStop = false;
			this.gbDebugLog.Text = "Trace Log";
			// 
			// cbDataTrace
			// 
			this.cbDataTrace.AutoSize = true;
			this.cbDataTrace.Location = new System.Drawing.Point(138, 19);
			this.cbDataTrace.Name = "cbDataTrace";
			this.cbDataTrace.Size = new System.Drawing.Size(122, 17);
			this.cbDataTrace.TabIndex = 5;
			this.cbDataTrace.Text = "Data Trace Enabled";
			this.cbDataTrace.UseVisualStyleBackColor = true;
			// 
			// pnlDebugLog
			// 
			this.pnlDebugLog.Controls.Add(this.label18);
			this.pnlDebugLog.Controls.Add(this.nudMaxDebugLogFiles);
			this.pnlDebugLog.Controls.Add(this.label3);
			this.pnlDebugLog.Controls.Add(this.nudMaxDebugLogSize);
			this.pnlDebugLog.Controls.Add(this.label2);
			this.pnlDebugLog.Controls.Add(this.txtDebugLogFilename);
			this.pnlDebugLog.Controls.Add(this.label1);
			this.pnlDebugLog.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlDebugLog.Location = new System.Drawing.Point(3, 41);
			this.pnlDebugLog.Name = "pnlDebugLog";
			this.pnlDebugLog.Size = new System.Drawing.Size(595, 60);
			this.pnlDebugLog.TabIndex = 8;
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.Location = new System.Drawing.Point(549, 13);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(23, 13);
			this.label18.TabIndex = 16;
			this.label18.Text = "MB";
			// 
			// nudMaxDebugLogFiles
			// 
			this.nudMaxDebugLogFiles.Location = new System.Drawing.Point(494, 29);
			this.nudMaxDebugLogFiles.Name = "nudMaxDebugLogFiles";
			this.nudMaxDebugLogFiles.Size = new System.Drawing.Size(50, 20);
			this.nudMaxDebugLogFiles.TabIndex = 13;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(360, 31);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(125, 13);
			this.label3.TabIndex = 12;
			this.label3.Text = "Maximum Log Files:";
			// 
			// nudMaxDebugLogSize
			// 
			this.nudMaxDebugLogSize.Location = new System.Drawing.Point(494, 7);
			this.nudMaxDebugLogSize.Name = "nudMaxDebugLogSize";
			this.nudMaxDebugLogSize.Size = new System.Drawing.Size(50, 20);
			this.nudMaxDebugLogSize.TabIndex = 11;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(360, 10);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(125, 13);
			this.label2.TabIndex = 10;
			this.label2.Text = "Maximum Log File Size:";
			// 
			// txtDebugLogFilename
			// 
			this.txtDebugLogFilename.Location = new System.Drawing.Point(56, 7);
			this.txtDebugLogFilename.Name = "txtDebugLogFilename";
			this.txtDebugLogFilename.Size = new System.Drawing.Size(281, 20);
			this.txtDebugLogFilename.TabIndex = 9;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(3, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(47, 13);
			this.label1.TabIndex = 8;
			this.label1.Text = "Log File:";
			// 
			// cbDebugEnabled
			// 
			this.cbDebugEnabled.AutoSize = true;
			this.cbDebugEnabled.Location = new System.Drawing.Point(6, 19);
			this.cbDebugEnabled.Name = "cbDebugEnabled";
			this.cbDebugEnabled.Size = new System.Drawing.Size(65, 17);
			this.cbDebugEnabled.TabIndex = 0;
			this.cbDebugEnabled.Text = "Enabled";
			this.cbDebugEnabled.UseVisualStyleBackColor = true;
			this.cbDebugEnabled.CheckedChanged += new System.EventHandler(this.cbDebugEnabled_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.pnlErrorLog);
			this.groupBox1.Controls.Add(this.cbErrorEnabled);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox1.Location = new System.Drawing.Point(0, 104);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(601, 104);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Error Log";
			// 
			// pnlErrorLog
			// 
			this.pnlErrorLog.Controls.Add(this.label17);
			this.pnlErrorLog.Controls.Add(this.nudMaxErrorLogFiles);
			this.pnlErrorLog.Controls.Add(this.label6);
			this.pnlErrorLog.Controls.Add(this.nudMaxErrorLogSize);
			this.pnlErrorLog.Controls.Add(this.label7);
			this.pnlErrorLog.Controls.Add(this.txtErrorLogFilename);
			this.pnlErrorLog.Controls.Add(this.label8);
			this.pnlErrorLog.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlErrorLog.Location = new System.Drawing.Point(3, 43);
			this.pnlErrorLog.Name = "pnlErrorLog";
			this.pnlErrorLog.Size = new System.Drawing.Size(595, 58);
			this.pnlErrorLog.TabIndex = 8;
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(549, 13);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(23, 13);
			this.label17.TabIndex = 16;
			this.label17.Text = "MB";
			// 
			// nudMaxErrorLogFiles
			// 
			this.nudMaxErrorLogFiles.Location = new System.Drawing.Point(494, 29);
			this.nudMaxErrorLogFiles.Name = "nudMaxErrorLogFiles";
			this.nudMaxErrorLogFiles.Size = new System.Drawing.Size(50, 20);
			this.nudMaxErrorLogFiles.TabIndex = 13;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(360, 31);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(125, 13);
			this.label6.TabIndex = 12;
			this.label6.Text = "Maximum Log Files:";
			// 
			// nudMaxErrorLogSize
			// 
			this.nudMaxErrorLogSize.Location = new System.Drawing.Point(494, 7);
			this.nudMaxErrorLogSize.Name = "nudMaxErrorLogSize";
			this.nudMaxErrorLogSize.Size = new System.Drawing.Size(50, 20);
			this.nudMaxErrorLogSize.TabIndex = 11;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(360, 10);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(125, 13);
			this.label7.TabIndex = 10;
			this.label7.Text = "Maximum Log File Size:";
			// 
			// txtErrorLogFilename
			// 
			this.txtErrorLogFilename.Location = new System.Drawing.Point(56, 7);
			this.txtErrorLogFilename.Name = "txtErrorLogFilename";
			this.txtErrorLogFilename.Size = new System.Drawing.Size(281, 20);
			this.txtErrorLogFilename.TabIndex = 9;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(3, 9);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(47, 13);
			this.label8.TabIndex = 8;
			this.label8.Text = "Log File:";
			// 
			// cbErrorEnabled
			// 
			this.cbErrorEnabled.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			this.cbErrorEnabled.AutoSize = true;
			this.cbErrorEnabled.Location = new System.Drawing.Point(6, 19);
			this.cbErrorEnabled.Name = "cbErrorEnabled";
			this.cbErrorEnabled.Size = new System.Drawing.Size(65, 17);
			this.cbErrorEnabled.TabIndex = 0;
			this.cbErrorEnabled.Text = "Enabled";
			this.cbErrorEnabled.UseVisualStyleBackColor = true;
			this.cbErrorEnabled.CheckedChanged += new System.EventHandler(this.cbErrorEnabled_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.pnlEmailLog);
			this.groupBox2.Controls.Add(this.cbEmailEnabled);
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox2.Location = new System.Drawing.Point(0, 312);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(601, 132);
			this.groupBox2.TabIndex = 3;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Email Notifications";
			// 
			// pnlEmailLog
			// 
			this.pnlEmailLog.Controls.Add(this.txtSMTPServer);
			this.pnlEmailLog.Controls.Add(this.txtEmailFrom);
			this.pnlEmailLog.Controls.Add(this.label10);
			this.pnlEmailLog.Controls.Add(this.label11);
			this.pnlEmailLog.Controls.Add(this.txtEmailTo);
			this.pnlEmailLog.Controls.Add(this.label12);
			this.pnlEmailLog.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlEmailLog.Location = new System.Drawing.Point(3, 42);
			this.pnlEmailLog.Name = "pnlEmailLog";
			this.pnlEmailLog.Size = new System.Drawing.Size(595, 87);
			this.pnlEmailLog.TabIndex = 8;
			// 
			// txtSMTPServer
			// 
			this.txtSMTPServer.Location = new System.Drawing.Point(135, 56);
			this.txtSMTPServer.Name = "txtSMTPServer";
			this.txtSMTPServer.Size = new System.Drawing.Size(202, 20);
			this.txtSMTPServer.TabIndex = 13;
			// 
			// txtEmailFrom
			// 
			this.txtEmailFrom.Location = new System.Drawing.Point(135, 30);
			this.txtEmailFrom.Name = "txtEmailFrom";
			this.txtEmailFrom.Size = new System.Drawing.Size(202, 20);
			this.txtEmailFrom.TabIndex = 12;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(3, 59);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(115, 13);
			this.label10.TabIndex = 11;
			this.label10.Text = "SMTP Server Address:";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(3, 33);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(102, 13);
			this.label11.TabIndex = 10;
			this.label11.Text = "From Email Address:";
			// 
			// txtEmailTo
			// 
			this.txtEmailTo.Location = new System.Drawing.Point(135, 3);
			this.txtEmailTo.Name = "txtEmailTo";
			this.txtEmailTo.Size = new System.Drawing.Size(202, 20);
			this.txtEmailTo.TabIndex = 9;
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(3, 7);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(92, 13);
			this.label12.TabIndex = 8;
			this.label12.Text = "To Email Address:";
			// 
			// cbEmailEnabled
			// 
			this.cbEmailEnabled.AutoSize = true;
			this.cbEmailEnabled.Location = new System.Drawing.Point(6, 19);
			this.cbEmailEnabled.Name = "cbEmailEnabled";
			this.cbEmailEnabled.Size = new System.Drawing.Size(65, 17);
			this.cbEmailEnabled.TabIndex = 0;
			this.cbEmailEnabled.Text = "Enabled";
			this.cbEmailEnabled.UseVisualStyleBackColor = true;
			this.cbEmailEnabled.CheckedChanged += new System.EventHandler(this.cbEmailEnabled_CheckedChanged);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.pnlWindowsEventLog);
			this.groupBox3.Controls.Add(this.cbWindowsEventEnabled);
			this.groupBox3.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox3.Location = new System.Drawing.Point(0, 444);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(601, 76);
			this.groupBox3.TabIndex = 4;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Windows Event Log";
			// 
			// pnlWindowsEventLog
			// 
			this.pnlWindowsEventLog.Controls.Add(this.txtEventLogName);
			this.pnlWindowsEventLog.Controls.Add(this.lblEventLogName);
			this.pnlWindowsEventLog.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlWindowsEventLog.Location = new System.Drawing.Point(3, 40);
			this.pnlWindowsEventLog.Name = "pnlWindowsEventLog";
			this.pnlWindowsEventLog.Size = new System.Drawing.Size(595, 33);
			this.pnlWindowsEventLog.TabIndex = 16;
			// 
			// txtEventLogName
			// 
			this.txtEventLogName.Location = new System.Drawing.Point(138, 6);
			this.txtEventLogName.Name = "txtEventLogName";
			this.txtEventLogName.Size = new System.Drawing.Size(202, 20);
			this.txtEventLogName.TabIndex = 15;
			this.txtEventLogName.Text = "Application";
			// 
			// lblEventLogName
			// 
			this.lblEventLogName.AutoSize = true;
			this.lblEventLogName.Location = new System.Drawing.Point(6, 9);
			this.lblEventLogName.Name = "lblEventLogName";
			this.lblEventLogName.Size = new System.Drawing.Size(90, 13);
			this.lblEventLogName.TabIndex = 14;
			this.lblEventLogName.Text = "Event Log Name:";
			// 
			// cbWindowsEventEnabled
			// 
			this.cbWindowsEventEnabled.AutoSize = true;
			this.cbWindowsEventEnabled.Location = new System.Drawing.Point(6, 19);
			this.cbWindowsEventEnabled.Name = "cbWindowsEventEnabled";
			this.cbWindowsEventEnabled.Size = new System.Drawing.Size(65, 17);
			this.cbWindowsEventEnabled.TabIndex = 4;
			this.cbWindowsEventEnabled.Text = "Enabled";
			this.cbWindowsEventEnabled.UseVisualStyleBackColor = true;
			this.cbWindowsEventEnabled.CheckedChanged += new System.EventHandler(this.cbWindowsEventEnabled_CheckedChanged);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.pnlCustomerLog);
			this.groupBox4.Controls.Add(this.cbCustomerEnabled);
			this.groupBox4.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox4.Location = new System.Drawing.Point(0, 208);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(601, 104);
			this.groupBox4.TabIndex = 2;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Customer Log";
			// 
			// pnlCustomerLog
			// 
			this.pnlCustomerLog.Controls.Add(this.label16);
			this.pnlCustomerLog.Controls.Add(this.nudMaxCustomerLogFiles);
			this.pnlCustomerLog.Controls.Add(this.label13);
			this.pnlCustomerLog.Controls.Add(this.nudMaxCustomerLogSize);
			this.pnlCustomerLog.Controls.Add(this.label14);
			this.pnlCustomerLog.Controls.Add(this.txtCustomerLogFilename);
			this.pnlCustomerLog.Controls.Add(this.label15);
			this.pnlCustomerLog.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlCustomerLog.Location = new System.Drawing.Point(3, 41);
			this.pnlCustomerLog.Name = "pnlCustomerLog";
			this.pnlCustomerLog.Size = new System.Drawing.Size(595, 60);
			this.pnlCustomerLog.TabIndex = 8;
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new System.Drawing.Point(549, 13);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(23, 13);
			this.label16.TabIndex = 15;
			this.label16.Text = "MB";
			// 
			// nudMaxCustomerLogFiles
			// 
			this.nudMaxCustomerLogFiles.Location = new System.Drawing.Point(494, 29);
			this.nudMaxCustomerLogFiles.Name = "nudMaxCustomerLogFiles";
			this.nudMaxCustomerLogFiles.Size = new System.Drawing.Size(50, 20);
			this.nudMaxCustomerLogFiles.TabIndex = 13;
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(360, 31);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(125, 13);
			this.label13.TabIndex = 12;
			this.label13.Text = "Maximum Log Files:";
			// 
			// nudMaxCustomerLogSize
			// 
			this.nudMaxCustomerLogSize.Location = new System.Drawing.Point(494, 7);
			this.nudMaxCustomerLogSize.Name = "nudMaxCustomerLogSize";
			this.nudMaxCustomerLogSize.Size = new System.Drawing.Size(50, 20);
			this.nudMaxCustomerLogSize.TabIndex = 11;
			// 
			// label14
			// 
			this.label14.Location = new System.Drawing.Point(360, 10);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(125, 13);
			this.label14.TabIndex = 10;
			this.label14.Text = "Maximum Log File Size:";
			// 
			// txtCustomerLogFilename
			// 
			this.txtCustomerLogFilename.Location = new System.Drawing.Point(56, 6);
			this.txtCustomerLogFilename.Name = "txtCustomerLogFilename";
			this.txtCustomerLogFilename.Size = new System.Drawing.Size(281, 20);
			this.txtCustomerLogFilename.TabIndex = 9;
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(3, 9);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(47, 13);
			this.label15.TabIndex = 8;
			this.label15.Text = "Log File:";
			// 
			// cbCustomerEnabled
			// 
			this.cbCustomerEnabled.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			this.cbCustomerEnabled.AutoSize = true;
			this.cbCustomerEnabled.Location = new System.Drawing.Point(6, 19);
			this.cbCustomerEnabled.Name = "cbCustomerEnabled";
			this.cbCustomerEnabled.Size = new System.Drawing.Size(65, 17);
			this.cbCustomerEnabled.TabIndex = 0;
			this.cbCustomerEnabled.Text = "Enabled";
			this.cbCustomerEnabled.UseVisualStyleBackColor = true;
			this.cbCustomerEnabled.CheckedChanged += new System.EventHandler(this.cbCustomerEnabled_CheckedChanged);
			// 
			// LoggingEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = true;
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.gbDebugLog);
			this.Name = "LoggingEditor";
			this.Size = new System.Drawing.Size(601, 567);
			this.gbDebugLog.ResumeLayout(false);
			this.gbDebugLog.PerformLayout();
			this.pnlDebugLog.ResumeLayout(false);
			this.pnlDebugLog.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxDebugLogFiles)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxDebugLogSize)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.pnlErrorLog.ResumeLayout(false);
			this.pnlErrorLog.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxErrorLogFiles)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxErrorLogSize)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.pnlEmailLog.ResumeLayout(false);
			this.pnlEmailLog.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.pnlWindowsEventLog.ResumeLayout(false);
			this.pnlWindowsEventLog.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.pnlCustomerLog.ResumeLayout(false);
			this.pnlCustomerLog.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxCustomerLogFiles)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxCustomerLogSize)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private GroupBox gbDebugLog;
		private CheckBox cbDebugEnabled;
		private GroupBox groupBox1;
		private CheckBox cbErrorEnabled;
		private GroupBox groupBox2;
		private CheckBox cbEmailEnabled;
		private GroupBox groupBox3;
		private CheckBox cbWindowsEventEnabled;
		private Panel pnlDebugLog;
		private NumericUpDown nudMaxDebugLogFiles;
		private Label label3;
		private NumericUpDown nudMaxDebugLogSize;
		private Label label2;
		private TextBox txtDebugLogFilename;
		private Label label1;
		private Panel pnlErrorLog;
		private NumericUpDown nudMaxErrorLogFiles;
		private Label label6;
		private NumericUpDown nudMaxErrorLogSize;
		private Label label7;
		private TextBox txtErrorLogFilename;
		private Label label8;
		private Panel pnlEmailLog;
		private TextBox txtSMTPServer;
		private TextBox txtEmailFrom;
		private Label label10;
		private Label label11;
		private TextBox txtEmailTo;
		private Label label12;
		/// <summary>
		/// The data-trace checkbox is added to the trace group box, not to pnlDebugLog. It
		/// therefore stays usable even when the trace log is disabled.
		/// </summary>
		private CheckBox cbDataTrace;
		private TextBox txtEventLogName;
		private Label lblEventLogName;
		private Panel pnlWindowsEventLog;
		private GroupBox groupBox4;
		private Panel pnlCustomerLog;
		private NumericUpDown nudMaxCustomerLogFiles;
		private Label label13;
		private NumericUpDown nudMaxCustomerLogSize;
		private Label label14;
		private TextBox txtCustomerLogFilename;
		private Label label15;
		private CheckBox cbCustomerEnabled;
		private Label label18;
		private Label label17;
		private Label label16;
	}
}

namespace ValreNex.Tactical.Common.DataUtilities.Editors
{
	 partial class ConfigureSingleItemForm
	 {
		  /// <summary>
		  /// Required designer variable.
		  /// </summary>
		  private System.ComponentModel.IContainer components = null;

		  /// <summary>
		  /// Clean up any resources being used.
		  /// </summary>
		  /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		  protected override void Dispose( bool disposing )
		  {
				if( disposing && ( components != null ) )
				{
					 components.Dispose();
				}
				base.Dispose( disposing );
		  }

		  #region Windows Form Designer generated code

		  /// <summary>
		  /// Required method for Designer support - do not modify
		  /// the contents of this method with the code editor.
		  /// </summary>
		  private void InitializeComponent()
		  {
				System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ConfigureSingleItemForm ) );
				this.btnOK = new System.Windows.Forms.Button();
				this.bntCancel = new System.Windows.Forms.Button();
				this.grMain = new System.Windows.Forms.GroupBox();
				this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
				this.grMain.SuspendLayout();
				this.SuspendLayout();
				// 
				// btnOK
				// 
				this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
				resources.ApplyResources( this.btnOK, "btnOK" );
				this.btnOK.Name = "btnOK";
				this.btnOK.UseVisualStyleBackColor = true;
				// 
				// bntCancel
				// 
				this.bntCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				resources.ApplyResources( this.bntCancel, "bntCancel" );
				this.bntCancel.Name = "bntCancel";
				this.bntCancel.UseVisualStyleBackColor = true;
				// 
				// grMain
				// 
				this.grMain.Controls.Add( this.elementHost1 );
				resources.ApplyResources( this.grMain, "grMain" );
				this.grMain.Name = "grMain";
				this.grMain.TabStop = false;
				// 
				// elementHost1
				// 
				resources.ApplyResources( this.elementHost1, "elementHost1" );
				this.elementHost1.Name = "elementHost1";
				this.elementHost1.Child = null;
				// 
				// ConfigureSingleItemForm
				// 
				this.AcceptButton = this.btnOK;
				resources.ApplyResources( this, "$this" );
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				this.CancelButton = this.bntCancel;
				this.ControlBox = false;
				this.Controls.Add( this.grMain );
				this.Controls.Add( this.bntCancel );
				this.Controls.Add( this.btnOK );
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
				this.KeyPreview = true;
				this.MinimizeBox = false;
				this.Name = "ConfigureSingleItemForm";
				this.ShowIcon = false;
				this.ShowInTaskbar = false;
				this.grMain.ResumeLayout( false );
				this.ResumeLayout( false );

		  }

		  #endregion

		  private System.Windows.Forms.Button btnOK;
		  private System.Windows.Forms.Button bntCancel;
		  private System.Windows.Forms.GroupBox grMain;
		  private System.Windows.Forms.Integration.ElementHost elementHost1;
	 }
}

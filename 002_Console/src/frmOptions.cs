/*
 * Shows the database file that Database.Location currently reports and, on OK, writes the edited
 * text back to that setting.
 */
using System;
using System.Windows.Forms;

namespace Console
{
	/// <summary>
	/// Sets where the database is; OK saves it and Refresh then lists from it.
	/// </summary>
	public class frmOptions : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelDatabase;
		private System.Windows.Forms.TextBox textDatabase;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;

		public frmOptions()
		{
			InitializeComponent();
			// The current setting, or the default beside the executable when none is stored.
			textDatabase.Text = Database.Location;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelDatabase = new System.Windows.Forms.Label();
			this.textDatabase = new System.Windows.Forms.TextBox();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelDatabase
			// 
			this.labelDatabase.Location = new System.Drawing.Point(16, 16);
			this.labelDatabase.Name = "labelDatabase";
			this.labelDatabase.Size = new System.Drawing.Size(296, 16);
			this.labelDatabase.Text = "&Arquivo do banco de dados:";
			// 
			// textDatabase
			// 
			this.textDatabase.Location = new System.Drawing.Point(16, 36);
			this.textDatabase.Name = "textDatabase";
			this.textDatabase.Size = new System.Drawing.Size(296, 20);
			this.textDatabase.TabIndex = 0;
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(144, 72);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 1;
			this.buttonOk.Text = "&Ok";
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(232, 72);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "&Cancelar";
			// 
			// frmOptions
			// 
			this.AcceptButton = this.buttonOk;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(328, 108);
			this.Controls.Add(this.labelDatabase);
			this.Controls.Add(this.textDatabase);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonCancel);
			this.Font = new System.Drawing.Font("Tahoma", 8F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmOptions";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Opções";
			this.ResumeLayout(false);
		}
		#endregion

		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			// Runs before the dialog closes with OK and stores the text even when it is unchanged.
			Database.Location = textDatabase.Text;
		}
	}
}

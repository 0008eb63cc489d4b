/*
 * A dialog that edits one folder path. Show fills the box, waits for OK or Cancel, and on OK
 * records in logPathChanged whether the text now differs from what it was given.
 */
using System;
using System.Windows.Forms;

namespace Console
{
	/// <summary>
	/// Asks for the folder where the printer writes the log that copy counting reads.
	/// </summary>
	public class frmLogPath : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelPath;
		public System.Windows.Forms.TextBox textPath;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Written only when OK closes the dialog.
		/// </summary>
		public bool logPathChanged = false;

		public frmLogPath()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelPath = new System.Windows.Forms.Label();
			this.textPath = new System.Windows.Forms.TextBox();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelPath
			// 
			this.labelPath.Location = new System.Drawing.Point(16, 16);
			this.labelPath.Name = "labelPath";
			this.labelPath.Size = new System.Drawing.Size(216, 16);
			this.labelPath.Text = "&Pasta de log da impressora:";
			// 
			// textPath
			// 
			this.textPath.Location = new System.Drawing.Point(16, 36);
			this.textPath.Name = "textPath";
			this.textPath.Size = new System.Drawing.Size(216, 20);
			this.textPath.TabIndex = 0;
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(64, 72);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 1;
			this.buttonOk.Text = "&Ok";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(152, 72);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "&Cancelar";
			// 
			// frmLogPath
			// 
			this.AcceptButton = this.buttonOk;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(248, 108);
			this.Controls.Add(this.labelPath);
			this.Controls.Add(this.textPath);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonCancel);
			this.Font = new System.Drawing.Font("Tahoma", 8F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmLogPath";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Log da impressora";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Shows the dialog with the folder filled in. True on OK, with logPathChanged when the
		/// folder differs.
		/// </summary>
		public bool Show(string logPath)
		{
			textPath.Text = logPath;
			if (ShowDialog() != DialogResult.OK)
				return false;
			// A path given as "/tmp" and left as "/tmp" gives false; any edit, even trailing
			// spaces, gives true.
			logPathChanged = textPath.Text != logPath;
			return true;
		}
	}
}

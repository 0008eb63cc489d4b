/*
 * A dialog that edits an admin name and takes a new password. Show fills only the name, so the
 * password box starts empty. On OK it sets nmAdminChanged when the name differs and
 * dsPasswordChanged when any password was typed.
 */
using System;
using System.Windows.Forms;

namespace Console
{
	/// <summary>
	/// Asks for the printer's admin name and password, which copy counting needs.
	/// </summary>
	public class frmLogin : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelUser;
		private System.Windows.Forms.Label labelPwd;
		public System.Windows.Forms.TextBox textUser;
		public System.Windows.Forms.TextBox textPwd;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Both flags are written only when OK closes the dialog.
		/// </summary>
		public bool nmAdminChanged = false;
		public bool dsPasswordChanged = false;

		public frmLogin()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelUser = new System.Windows.Forms.Label();
			this.labelPwd = new System.Windows.Forms.Label();
			this.textUser = new System.Windows.Forms.TextBox();
			this.textPwd = new System.Windows.Forms.TextBox();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelUser
			// 
			this.labelUser.Location = new System.Drawing.Point(16, 16);
			this.labelUser.Name = "labelUser";
			this.labelUser.Size = new System.Drawing.Size(64, 20);
			this.labelUser.Text = "&Usuário:";
			// 
			// textUser
			// 
			this.textUser.Location = new System.Drawing.Point(88, 14);
			this.textUser.Name = "textUser";
			this.textUser.Size = new System.Drawing.Size(144, 20);
			this.textUser.TabIndex = 0;
			// 
			// labelPwd
			// 
			this.labelPwd.Location = new System.Drawing.Point(16, 48);
			this.labelPwd.Name = "labelPwd";
			this.labelPwd.Size = new System.Drawing.Size(64, 20);
			this.labelPwd.Text = "&Senha:";
			// 
			// textPwd
			// 
			this.textPwd.Location = new System.Drawing.Point(88, 46);
			this.textPwd.Name = "textPwd";
			this.textPwd.PasswordChar = '*';
			this.textPwd.Size = new System.Drawing.Size(144, 20);
			this.textPwd.TabIndex = 1;
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(64, 88);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 2;
			this.buttonOk.Text = "&Ok";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(152, 88);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "&Cancelar";
			// 
			// frmLogin
			// 
			this.AcceptButton = this.buttonOk;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(248, 124);
			this.Controls.Add(this.labelUser);
			this.Controls.Add(this.textUser);
			this.Controls.Add(this.labelPwd);
			this.Controls.Add(this.textPwd);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonCancel);
			this.Font = new System.Drawing.Font("Tahoma", 8F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmLogin";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Administrador da impressora";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Shows the dialog with the admin name filled in. True on OK, with what was changed: the
		/// name when it differs, the password when one was typed.
		/// </summary>
		public bool Show(string nmAdmin)
		{
			textUser.Text = nmAdmin;
			if (ShowDialog() != DialogResult.OK)
				return false;
			nmAdminChanged = textUser.Text != nmAdmin;
			// The box starts empty, so leaving it empty means keep the stored password.
			dsPasswordChanged = textPwd.Text.Length > 0;
			return true;
		}
	}
}

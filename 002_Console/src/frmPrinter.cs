/*
 * Shows a modal properties dialog for one or more selected printers and saves their print-history
 * and copy-accounting settings. Open stores the selection and dataset, fills the form through
 * OnSingle or OnMultiple, then blocks in ShowDialog. For a single printer, LoadHdw matches the
 * printer's model against an XML table and, through showAccountCopy, reveals the accounting
 * checkbox and auth button. On Ok, buttonOk_Click gathers any missing credentials or log path,
 * writes the rows, saves the dataset through Database.Set and notifies a local service of each
 * change.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;

namespace Console
{
	/// <summary>
	/// Summary description for frmPrinter.
	/// </summary>
	public class frmPrinter : System.Windows.Forms.Form
	{
		/// <summary>
		/// Passed with the entered password to Global.GetPwd, and the result is what gets stored in
		/// the row's dsPassword column.
		/// </summary>
		protected const string KEY = "PWD_KEY_PLACEHOLDER";
		private System.Windows.Forms.CheckBox checkBoxKeepHistory;
		private System.Windows.Forms.CheckBox checkBoxAccountCopy;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private Nordanix.PrintingServices.MgdPrinter printer;
		/// <summary>
		/// The selected list items; item 0 alone supplies the printer name, hardware lookup and
		/// account-copy settings.
		/// </summary>
		private ListView.SelectedListViewItemCollection lvi;
		private DSPrinter ds;
		/// <summary>
		/// The accounting checkbox state at load time, so Ok can tell whether accounting was newly
		/// switched on or off.
		/// </summary>
		private bool bAccountCopy = false;
		private bool bKeepHistory = false;
		private Button buttonAuth;
		/// <summary>
		/// Accounting method read from the XML table; it picks which controls appear, is stored as
		/// stCopies, and 6 means a log folder is asked for instead of credentials.
		/// </summary>
		protected int nAccountCopy = 0;
		protected string nmAdmin = "";
		protected string dsPassword = "";
		/// <summary>
		/// The changed flags are set only by the login and log-path dialogs, so Ok overwrites only
		/// the columns the user actually edited.
		/// </summary>
		protected bool bnmAdminChanged = false;
		protected bool bdsPasswordChanged = false;
		protected string logPath = "";
		protected bool blogPathChanged = false;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmPrinter()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmPrinter));
			this.checkBoxKeepHistory = new System.Windows.Forms.CheckBox();
			this.checkBoxAccountCopy = new System.Windows.Forms.CheckBox();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonAuth = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// checkBoxKeepHistory
			// 
			this.checkBoxKeepHistory.Location = new System.Drawing.Point(24, 16);
			this.checkBoxKeepHistory.Name = "checkBoxKeepHistory";
			this.checkBoxKeepHistory.Size = new System.Drawing.Size(184, 24);
			this.checkBoxKeepHistory.TabIndex = 0;
			this.checkBoxKeepHistory.Text = "Controlar impressão.";
			// 
			// checkBoxAccountCopy
			// 
			this.checkBoxAccountCopy.Location = new System.Drawing.Point(24, 48);
			this.checkBoxAccountCopy.Name = "checkBoxAccountCopy";
			this.checkBoxAccountCopy.Size = new System.Drawing.Size(144, 24);
			this.checkBoxAccountCopy.TabIndex = 1;
			this.checkBoxAccountCopy.Text = "Contabilizar cópias";
			this.checkBoxAccountCopy.Visible = false;
			this.checkBoxAccountCopy.CheckedChanged += new System.EventHandler(this.checkBoxAccountCopy_CheckedChanged);
			// 
			// buttonOk
			// 
			this.buttonOk.Location = new System.Drawing.Point(64, 104);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 3;
			this.buttonOk.Text = "&Ok";
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(152, 104);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "&Cancelar";
			// 
			// buttonAuth
			// 
			this.buttonAuth.Enabled = false;
			this.buttonAuth.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonAuth.Location = new System.Drawing.Point(184, 48);
			this.buttonAuth.Name = "buttonAuth";
			this.buttonAuth.Size = new System.Drawing.Size(32, 24);
			this.buttonAuth.TabIndex = 2;
			this.buttonAuth.Text = "...";
			this.buttonAuth.Visible = false;
			this.buttonAuth.Click += new System.EventHandler(this.buttonAuth_Click);
			// 
			// frmPrinter
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(242, 136);
			this.Controls.Add(this.buttonAuth);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.checkBoxAccountCopy);
			this.Controls.Add(this.checkBoxKeepHistory);
			this.Font = new System.Drawing.Font("Tahoma", 8F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmPrinter";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Propriedades de ";
			this.ResumeLayout(false);
		}
		#endregion

		public void Open(ListView.SelectedListViewItemCollection alvi, DSPrinter ads)
		{
			lvi = alvi;
			ds = ads;
			
			DSPrinter.PrinterRow row = ((ListViewItemPrinter) lvi[0]).row;
			if (row != null)
			{
				// Seeds the checkbox from the first printer's row; OnMultiple may then switch it
				// to indeterminate.
				bKeepHistory = (row.stKeepHistory == 0x1);
				checkBoxKeepHistory.Checked = bKeepHistory;
			}			
			if (lvi.Count > 1)
			{
				OnMultiple();
			}
			else
			{
				OnSingle();
			}
			// Modal, so Open returns only after Ok or Cancel closes the form.
			ShowDialog();
		}
		protected void OnMultiple()
		{
            Text = Global.strings.GetString("TITLE_SELECTED_ITENS_PROPERTIES");
			for (int ii=1; ii < lvi.Count; ii++)
			{
				// Column 1 shows each printer's history status; any mismatch, e.g. yes, no, yes
				// across three printers, makes the checkbox indeterminate so Ok leaves history
				// untouched.
				if (lvi[ii].SubItems[1].Text != lvi[0].SubItems[1].Text)
				{
					checkBoxKeepHistory.ThreeState=true;
					checkBoxKeepHistory.CheckState=CheckState.Indeterminate;
				}
			}
		}
		protected void showAccountCopy(int accountMethod)
		{
			Database db = new Database();

			// Methods 0 and 2 show nothing; every other value shows the checkbox. For example, 3
			// also shows the auth button, while 4 shows the checkbox alone.
			if (db.canQueryMFCopy() && accountMethod != 0 && accountMethod !=2)
			{
				checkBoxAccountCopy.Visible = true;
				switch (accountMethod)
				{
					case 3:
						buttonAuth.Visible = true;
						break;
					case 4:
						break;
					case 5:
						buttonAuth.Visible = true;
						break;
					case 6:
						buttonAuth.Visible = true;
						break;
					case 7:
						buttonAuth.Visible = true;
						break;
					case 8:
						break;
					case 9:
						buttonAuth.Visible = true;
						break;
					case 10:
						break;
					case 11:
						buttonAuth.Visible = true;
						break;
					default:
						break;
				}
			}
		}
		
		protected void OnSingle()
		{
            Text = Global.strings.GetString("TITLE_PROPERTIES_OF");
			Text += lvi[0].Text;
			LoadHdw();
			DSPrinter.PrinterRow row = ((ListViewItemPrinter) lvi[0]).row;
			if (row != null)
			{
				checkBoxKeepHistory.Checked =(row.stKeepHistory == 0x1);
                // Any nonzero stored method counts as accounting enabled.
                checkBoxAccountCopy.Checked = (row.stCopies != 0);
				bAccountCopy = checkBoxAccountCopy.Checked;
				// Null columns become empty strings so the Trim checks in buttonOk_Click can run
				// on them.
				nmAdmin = row.IsnmAdminNull()?"":row.nmAdmin;
				logPath = row.IslogPathNull()?"":row.logPath;
			}
		}
		protected void LoadHdw()
		{
			bool bFound = false;
			OpenMgdPrinter();
			// If the printer cannot be opened, the accounting controls stay hidden.
			if (printer == null)
			{
				return;
			}
			string sModel;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				XmlDocument xml = new XmlDocument();
				// Expects a root whose children each describe a printer type, with Model and
				// AccountCopy child elements.
				xml.Load(Path.GetDirectoryName(Application.ExecutablePath)+"\\PrinterHdw.xml");
				XmlNode root = xml.DocumentElement;
				foreach (XmlNode ptype in root.ChildNodes)
				{
					foreach(XmlNode child in ptype.ChildNodes)
					{
						if (string.Compare(child.Name, "Model", true) == 0)
						{															
							string sTmp = child.InnerText.Trim();
							sModel = printer.getModel();
							// Case-insensitive prefix match: a Model of "abc 12" matches a
							// reported model "ABC 1234 Series".
							if (sModel.ToUpper().StartsWith(sTmp.ToUpper()))
							{						
								bFound = true;
							}
						}
						else if (string.Compare(child.Name, "AccountCopy", true) == 0)
						{
							// Non-numeric text throws here and is reported by the catch below as a
							// load warning.
							nAccountCopy = Convert.ToInt32(child.InnerText);							
						}
					}
					if (bFound)
					{
						showAccountCopy(nAccountCopy);
						break;
					}
				}
			}
			catch (Exception ex)
			{
				Cursor.Current = Cursors.Default;
				string fmt_msg = Global.strings.GetString("MSG_FAILURE_LOADING_XML");
				Global.ShowWarning(String.Format(fmt_msg, ex.Message));
			}
			Cursor.Current = Cursors.Default;
		}
		
		private void OpenMgdPrinter()
		{
			// The printer is opened once per form and reused.
			if (printer != null)
				return;
			printer = new Nordanix.PrintingServices.MgdPrinter();
			string sPrinter = lvi[0].Text;
			if (!printer.Open(sPrinter))
			{
				printer = null;
			}
		}

		/// <summary>
		/// Credentials are required when the auth button is shown, except for method 6, which uses
		/// it for a log folder.
		/// </summary>
		protected bool requireAuth()
		{
			return buttonAuth.Visible && nAccountCopy != 6;
		}
		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			Database _db = new Database();
			string sHistoryStatus = "";
			short nKeepHistory;
			Nordanix.PrintSpy.PSSChgNotifier changes = new Nordanix.PrintSpy.PSSChgNotifier();

			// Runs only when accounting is being newly enabled; it keeps prompting until the
			// required data is non-empty, and cancelling a prompt returns with the dialog still
			// open.
			while (!bAccountCopy && checkBoxAccountCopy.Checked)
			{
				if (nmAdmin.Trim().Length == 0 && requireAuth())
				{
                    Global.ShowWarning(Global.strings.GetString("MSG_MUST_PROVIDE_PRINTER_AUTH_DATA"));
					if (!openAuth())
						return;
				}
				else if (nAccountCopy == 6 && logPath.Trim().Length == 0)
				{
                    Global.ShowWarning(Global.strings.GetString("MSG_MUST_PROVIDE_LOG_PATH"));
					if (!askLogPath())
						return;
				}
				else break;
			}
			// Uses the TCP RPC protocol sequence to reach a service on this machine.
			changes.Open("ncacn_ip_tcp", "localhost", null, false);
			if (checkBoxKeepHistory.CheckState == CheckState.Indeterminate)
			{
				// -1 marks "leave each printer's history as it is"; new rows then default to 0.
				nKeepHistory = (short) -1;
			}
			else if (checkBoxKeepHistory.Checked)
			{
				nKeepHistory = (short) 0x1;
                sHistoryStatus = Global.strings.GetString("DS_YES");
			}
			else
			{
				nKeepHistory = (short) 0x0;
                sHistoryStatus = Global.strings.GetString("DS_NO");
			}
			foreach (ListViewItemPrinter lvip in lvi)
			{
				if (lvip.row != null)
				{
					if (nKeepHistory != -1)
					{
						lvip.row.stKeepHistory = nKeepHistory;
					}
				}
				else
				{
					if (nKeepHistory != -1)
					{
						lvip.row = ds.Printer.AddPrinterRow(lvip.Text, nKeepHistory, 0, "", "", "");
					}
					else
					{
						lvip.row = ds.Printer.AddPrinterRow(lvip.Text, (short) 0, (short) 0, "", "", "");
					}
				}
			}		
			// The checkbox is visible only after OnSingle, so these fields are written to the one
			// selected printer.
			if (checkBoxAccountCopy.Visible)
			{
				if (!checkBoxAccountCopy.Checked)
				{
					((ListViewItemPrinter)lvi[0]).row.stCopies = 0;
				}
				else
				{
					((ListViewItemPrinter)lvi[0]).row.stCopies = (short) nAccountCopy;
				}
				if (bnmAdminChanged)
				{
					((ListViewItemPrinter)lvi[0]).row.nmAdmin = nmAdmin;
				}
				if (bdsPasswordChanged)
				{
					((ListViewItemPrinter)lvi[0]).row.dsPassword = Global.GetPwd(KEY, dsPassword);
				}
				if (blogPathChanged)
				{
					((ListViewItemPrinter)lvi[0]).row.logPath = logPath;
				}
			}
			// Saves before notifying, so the service sees the stored values.
			_db.Set(ds);
			foreach (ListViewItemPrinter lvip in lvi)
			{
				// Rows that failed to save send no notification.
				if (!lvip.row.HasErrors)
				{
					if (checkBoxKeepHistory.CheckState != CheckState.Indeterminate)
					{
						// Column 1 still shows this printer's original setting, so each printer is
						// notified when the choice differs from its own value.
						bool bChanged = (lvip.SubItems[1].Text != sHistoryStatus);
						lvip.SubItems[1].Text = sHistoryStatus;
						if (bChanged)
						{
							if (checkBoxKeepHistory.Checked)
							{
								NotifyServer(changes,Nordanix.PrintSpy.PSSChgNotifier.Change.ktKeepHistoryOn, lvip.Text);
							}
							else
							{
								NotifyServer(changes,Nordanix.PrintSpy.PSSChgNotifier.Change.ktKeepHistoryOff, lvip.Text);
							}
						}
					}
				}
			}
            // Compared with the load-time state, so only a real toggle is announced.
            if (checkBoxAccountCopy.Checked != bAccountCopy)
			{
				if (checkBoxAccountCopy.Checked)
				{
					NotifyServer(changes,Nordanix.PrintSpy.PSSChgNotifier.Change.ktAccountCopyYes, lvi[0].Text);
				}
				else
				{
					NotifyServer(changes,Nordanix.PrintSpy.PSSChgNotifier.Change.ktAccountCopyNo, lvi[0].Text);
				}
			}
			else if (bnmAdminChanged || bdsPasswordChanged)
			{
				// Forçar a leitura dos dados de autenticação no host.
				NotifyServer(changes,Nordanix.PrintSpy.PSSChgNotifier.Change.ktAccountCopyNo, lvi[0].Text);
				// No must precede Yes so accounting ends up enabled after the reload.
				NotifyServer(changes,Nordanix.PrintSpy.PSSChgNotifier.Change.ktAccountCopyYes, lvi[0].Text);
			}
			Close();
		}

		/// <summary>
		/// A failed notification only warns; the remaining notifications and Close still run.
		/// </summary>
		private void NotifyServer(Nordanix.PrintSpy.PSSChgNotifier changes,Nordanix.PrintSpy.PSSChgNotifier.Change aType, string sPrinter)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				changes.OnChange(aType, sPrinter);
				Cursor.Current = Cursors.Default;
			}
			catch (Exception e)
			{
				Cursor.Current = Cursors.Default;
			    Global.ShowWarning(String.Format(Global.strings.GetString("MSG_COULDNT_NOTIFY_SERVER"), e.Message));
			}
		}

		private void buttonAuth_Click(object sender, System.EventArgs e)
		{
			// Method 6 reuses the button to choose a log folder instead of credentials.
			if (nAccountCopy == 6)
			{
				askLogPath();
				return;
			}
			openAuth();
		}

		private bool openAuth()
		{
			frmLogin frm = new frmLogin();
			// Returns false on cancel; only fields the login form reports as changed are copied.
			if (frm.Show(nmAdmin))
			{
				if (frm.nmAdminChanged)
				{
					nmAdmin = frm.textUser.Text;
					bnmAdminChanged = true;
				}
				if (frm.dsPasswordChanged)
				{
					dsPassword = frm.textPwd.Text;
					bdsPasswordChanged = true;
				}
				return true;
			}
			else return false;
		}

		private void checkBoxAccountCopy_CheckedChanged(object sender, System.EventArgs e)
		{
			// The auth button is usable only while accounting is checked.
			buttonAuth.Enabled = checkBoxAccountCopy.Checked;
		}

		private bool askLogPath()
		{
			frmLogPath frm = new frmLogPath();
			// Same pattern as openAuth: false on cancel, and the path is copied only when changed.
			if (frm.Show(logPath))
			{
				if (frm.logPathChanged)
				{
					logPath = frm.textPath.Text;
					blogPathChanged = true;
				}
				return true;
			}
			else return false;
		}
	}
}

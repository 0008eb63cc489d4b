/*
 * The main window shows a docked ListConsole list, which Open fills when the form is built and
 * again when Tarefa > Atualizar (F5) runs after the items are cleared. The Exibir menu switches
 * the list among four view modes and keeps one of its items checked. Focus and selection changes
 * in the list run OnItemSelected, which shows or hides Properties and sets the list's context
 * menu. Properties passes the request on to listPrinters.OnProperties, and Opções opens an options
 * dialog modally.
 */
namespace Console
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class frmConsole : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MainMenu menu;
		private System.Windows.Forms.ImageList imagesSmall;
		private System.Windows.Forms.ImageList imagesLarge;
		private System.Windows.Forms.MenuItem menuItemViewBig;
		private System.Windows.Forms.MenuItem menuItemViewSmall;
		private System.Windows.Forms.MenuItem menuItemViewList;
		private System.Windows.Forms.MenuItem menuItemViewDetails;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.MenuItem menuItemView;
		private System.Windows.Forms.MenuItem menuItemTool;
		private System.Windows.Forms.MenuItem menuItemProperties;
		/// <summary>
		/// Built with this.components as its container, so it is disposed together with the form's
		/// components.
		/// </summary>
		private global::Console.ListConsole listPrinters;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.MenuItem menuTask;
		private System.Windows.Forms.ColumnHeader columnHeaderName;
		private System.Windows.Forms.MenuItem menuItemRefresh;
		private System.Windows.Forms.MenuItem menuItemSeparator1;
		private System.ComponentModel.IContainer components;

		public frmConsole()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// This must follow InitializeComponent, because listPrinters is null until that method
			// creates it; the title set next replaces the Text assigned by the designer.
			listPrinters.Open();
			this.Text = Global.strings.GetString("DS_TITLE");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// disposing is true only on an explicit Dispose call, so the container's image lists
			// and list are released only then; on the finalizer path only the base runs.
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmConsole));
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.imagesLarge = new System.Windows.Forms.ImageList(this.components);
			this.imagesSmall = new System.Windows.Forms.ImageList(this.components);
			this.menu = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuTask = new System.Windows.Forms.MenuItem();
			this.menuItemRefresh = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator1 = new System.Windows.Forms.MenuItem();
			this.menuItemProperties = new System.Windows.Forms.MenuItem();
			this.menuItemView = new System.Windows.Forms.MenuItem();
			this.menuItemViewBig = new System.Windows.Forms.MenuItem();
			this.menuItemViewSmall = new System.Windows.Forms.MenuItem();
			this.menuItemViewList = new System.Windows.Forms.MenuItem();
			this.menuItemViewDetails = new System.Windows.Forms.MenuItem();
			this.menuItemTool = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.listPrinters = new global::Console.ListConsole(this.components);
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Nome";
			this.columnHeader1.Width = 200;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Encaminhar dados";
			this.columnHeader2.Width = 100;
			// 
			// imagesLarge
			// 
			this.imagesLarge.ImageSize = new System.Drawing.Size(32, 32);
			this.imagesLarge.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagesLarge.ImageStream")));
			this.imagesLarge.TransparentColor = System.Drawing.Color.Lime;
			// 
			// imagesSmall
			// 
			this.imagesSmall.ImageSize = new System.Drawing.Size(16, 16);
			this.imagesSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imagesSmall.ImageStream")));
			this.imagesSmall.TransparentColor = System.Drawing.Color.Lime;
			// 
			// menu
			// 
			this.menu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				 this.menuItem1,
																				 this.menuTask,
																				 this.menuItemView,
																				 this.menuItemTool});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuExit});
			this.menuItem1.Text = "&Arquivo";
			// 
			// menuExit
			// 
			this.menuExit.Index = 0;
			this.menuExit.Text = "&Sair";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuTask
			// 
			this.menuTask.Index = 1;
			this.menuTask.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuItemRefresh,
																					 this.menuItemSeparator1,
																					 this.menuItemProperties});
			this.menuTask.Text = "&Tarefa";
			// 
			// menuItemRefresh
			// 
			this.menuItemRefresh.Index = 0;
			this.menuItemRefresh.Shortcut = System.Windows.Forms.Shortcut.F5;
			this.menuItemRefresh.Text = "&Atualizar";
			this.menuItemRefresh.Click += new System.EventHandler(this.menuItemRefresh_Click);
			// 
			// menuItemSeparator1
			// 
			this.menuItemSeparator1.Index = 1;
			this.menuItemSeparator1.Text = "-";
			this.menuItemSeparator1.Visible = false;
			// 
			// menuItemProperties
			// 
			this.menuItemProperties.Index = 2;
			this.menuItemProperties.Text = "&Propriedades";
			this.menuItemProperties.Visible = false;
			this.menuItemProperties.Click += new System.EventHandler(this.menuItemProperties_Click);
			// 
			// menuItemView
			// 
			this.menuItemView.Index = 2;
			this.menuItemView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemViewBig,
																						 this.menuItemViewSmall,
																						 this.menuItemViewList,
																						 this.menuItemViewDetails});
			this.menuItemView.Text = "E&xibir";
			// 
			// menuItemViewBig
			// 
			this.menuItemViewBig.Index = 0;
			this.menuItemViewBig.Text = "Ícones &Grandes";
			this.menuItemViewBig.Click += new System.EventHandler(this.menuItemViewBig_Click);
			// 
			// menuItemViewSmall
			// 
			this.menuItemViewSmall.Index = 1;
			this.menuItemViewSmall.Text = "Ícones &Pequenos";
			this.menuItemViewSmall.Click += new System.EventHandler(this.menuItemViewSmall_Click);
			// 
			// menuItemViewList
			// 
			this.menuItemViewList.Index = 2;
			this.menuItemViewList.Text = "&Lista";
			this.menuItemViewList.Click += new System.EventHandler(this.menuItemViewList_Click);
			// 
			// menuItemViewDetails
			// 
			this.menuItemViewDetails.Checked = true;
			this.menuItemViewDetails.Index = 3;
			this.menuItemViewDetails.Text = "&Detalhes";
			this.menuItemViewDetails.Click += new System.EventHandler(this.menuItemViewDetails_Click);
			// 
			// menuItemTool
			// 
			this.menuItemTool.Index = 3;
			this.menuItemTool.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItem4});
			this.menuItemTool.Text = "&Ferramentas";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 0;
			this.menuItem4.Text = "&Opções";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// listPrinters
			// 
			this.listPrinters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						   this.columnHeaderName,
																						   this.columnHeader3});
			this.listPrinters.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listPrinters.LargeImageList = this.imagesLarge;
			this.listPrinters.Location = new System.Drawing.Point(0, 0);
			this.listPrinters.Name = "listPrinters";
			this.listPrinters.Size = new System.Drawing.Size(320, 266);
			this.listPrinters.SmallImageList = this.imagesSmall;
			this.listPrinters.TabIndex = 0;
			this.listPrinters.View = System.Windows.Forms.View.Details;
			this.listPrinters.SelectedIndexChanged += new System.EventHandler(this.listPrinters_SelectedIndexChanged);
			this.listPrinters.Enter += new System.EventHandler(this.listPrinters_Enter);
			// 
			// columnHeaderName
			// 
			this.columnHeaderName.Text = "Nome";
			this.columnHeaderName.Width = 200;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Controlar impressão";
			this.columnHeader3.Width = 100;
			// 
			// frmConsole
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(320, 266);
			this.Controls.Add(this.listPrinters);
			this.Font = new System.Drawing.Font("Tahoma", 8F);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.menu;
			this.Name = "frmConsole";
			this.Text = "Print Spy Proxy Console";
			this.Load += new System.EventHandler(this.frmConsole_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Run shows the form and runs the message loop on this STA thread until the form
			// closes.
			Application.Run(new frmConsole());
		}

		private void menuExit_Click(object sender, System.EventArgs e)
		{
			// This form is the one passed to Application.Run, so closing it ends the application's
			// message loop.
			this.Close();
		}

		private void menuItemViewBig_Click(object sender, System.EventArgs e)
		{
			// Clearing all checks before setting one keeps a single mode checked; for example,
			// from the initial Details state, choosing Ícones Grandes leaves only Ícones Grandes
			// checked.
			ClearViewMenuCheck();
			listPrinters.View = View.LargeIcon;
			menuItemViewBig.Checked = true;
		}

		private void menuItemViewSmall_Click(object sender, System.EventArgs e)
		{
			ClearViewMenuCheck();
			listPrinters.View = View.SmallIcon;
			menuItemViewSmall.Checked = true;
		}

		private void menuItemViewList_Click(object sender, System.EventArgs e)
		{
			ClearViewMenuCheck();
			listPrinters.View = View.List;
			menuItemViewList.Checked = true;
		}

		private void menuItemViewDetails_Click(object sender, System.EventArgs e)
		{
			ClearViewMenuCheck();
			listPrinters.View = View.Details;
			menuItemViewDetails.Checked = true;
		}

		private void ClearViewMenuCheck()
		{
			// This covers all four view items, including the one about to be checked again.
			foreach (MenuItem item in menuItemView.MenuItems)
				item.Checked = false;
		}

		private void menuItemProperties_Click(object sender, System.EventArgs e)
		{
			listPrinters.OnProperties();
		}

		private void frmConsole_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Shows Properties and its separator while at least one item is selected, and hides them
		/// when the selection becomes empty.
		/// </summary>
		protected void OnItemSelected()
		{
			// The previous context menu is disposed before it is replaced or dropped.
			if (listPrinters.ContextMenu != null)
				listPrinters.ContextMenu.Dispose();
			// The count is zero after the selection is cleared, including after a refresh empties
			// the list.
			if (listPrinters.SelectedItems.Count > 0)
			{
				menuItemSeparator1.Visible = true;
				menuItemProperties.Visible = true;
				// CloneMenu is used because a MenuItem can belong to only one menu, and
				// menuItemProperties already sits in the Tarefa menu.
				listPrinters.ContextMenu = new ContextMenu(new MenuItem []{ this.menuItemProperties.CloneMenu() });
			}
			else
			{
				menuItemSeparator1.Visible = false;
				menuItemProperties.Visible = false;
				listPrinters.ContextMenu = null;
			}
		}

		/// <summary>
		/// Entering the list also reruns the check, so the menus match the current selection as
		/// soon as the list gets focus.
		/// </summary>
		private void listPrinters_Enter(object sender, System.EventArgs e)
		{
			OnItemSelected();
		}

		private void listPrinters_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			OnItemSelected();
		}

		private void menuItemRefresh_Click(object sender, System.EventArgs e)
		{
			// The items are cleared first so that the list is empty when Open runs again.
			listPrinters.Items.Clear();
			listPrinters.Open();
		}

		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			// The dialog is modal with this form as its owner, so this handler does not return
			// until the dialog closes.
			new frmOptions().ShowDialog(this);
		}
	}
}

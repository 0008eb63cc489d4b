using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Nordanix.PrintingServices;

namespace Console
{
	/// <summary>
	/// The list of this machine's printers, each with its tracking status from the database.
	/// </summary>
	public class ListConsole : ListView
	{
		private DSPrinter ds;

		public ListConsole(IContainer container)
		{
			container.Add(this);
		}

		/// <summary>
		/// Lists this machine's local printers with the rows loaded from the database; the caller
		/// empties the list first.
		/// </summary>
		public void Open()
		{
			Queue printers = new Queue();
			ds = new DSPrinter();
			new Database().Get(ds);
			new MgdPrinter().GetLocal(null, printers);
			foreach (string name in printers)
			{
				DSPrinter.PrinterRow row = ds.Printer.FindBynmPrinter(name);
				string status = Global.strings.GetString(row != null && row.stKeepHistory == 1 ? "DS_YES" : "DS_NO");
				Items.Add(new ListViewItemPrinter(name, row, status));
			}
		}

		public void OnProperties()
		{
			new frmPrinter().Open(SelectedItems, ds);
		}
	}
}

namespace Console
{
	/// <summary>
	/// A printer in the console's list: its name, its database row (null when it has none) and,
	/// in SubItems[1], its tracking status.
	/// </summary>
	public class ListViewItemPrinter : System.Windows.Forms.ListViewItem
	{
		public DSPrinter.PrinterRow row;

		public ListViewItemPrinter(string name, DSPrinter.PrinterRow arow, string status) : base(new string[] { name, status }, 0)
		{
			row = arow;
		}
	}
}

/*
 * A typed DataSet holding one Printer table, keyed by printer name, whose rows come back as
 * PrinterRow. Typed properties read and write the row's columns by name, and AddPrinterRow and
 * FindBynmPrinter add and look up rows through the table's primary key.
 */
using System;
using System.Data;

namespace Console
{
	/// <summary>
	/// Typed DataSet of the Printer table, with only the members the console uses.
	/// </summary>
	public class DSPrinter : DataSet
	{
		/// <summary>
		/// Built with the DataSet, so the table and its columns exist before any Fill or Find.
		/// </summary>
		public PrinterDataTable Printer = new PrinterDataTable();

		public DSPrinter()
		{
			// Registering the table is what lets the DataSet own it; a DataTable can belong to
			// only one DataSet.
			Tables.Add(Printer);
		}

		public class PrinterDataTable : DataTable
		{
			public PrinterDataTable() : base("Printer")
			{
				DataColumn name = Columns.Add("nmPrinter", typeof(string));
				Columns.Add("stKeepHistory", typeof(short));
				Columns.Add("stCopies", typeof(short));
				Columns.Add("nmAdmin", typeof(string));
				Columns.Add("dsPassword", typeof(string));
				Columns.Add("logPath", typeof(string));
				// The key makes Rows.Find work by name and makes a second row with the same name
				// throw ConstraintException when added.
				PrimaryKey = new DataColumn[] { name };
			}

			protected override Type GetRowType()
			{
				return typeof(PrinterRow);
			}

			/// <summary>
			/// Together with GetRowType, this makes NewRow return a PrinterRow, which is why the
			/// cast in AddPrinterRow holds.
			/// </summary>
			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new PrinterRow(builder);
			}

			public PrinterRow AddPrinterRow(string nmPrinter, short stKeepHistory, short stCopies, string nmAdmin, string dsPassword, string logPath)
			{
				PrinterRow row = (PrinterRow) NewRow();
				// The values must follow the column order set in the constructor, since ItemArray
				// assigns by position.
				row.ItemArray = new object[] { nmPrinter, stKeepHistory, stCopies, nmAdmin, dsPassword, logPath };
				Rows.Add(row);
				return row;
			}

			public PrinterRow FindBynmPrinter(string nmPrinter)
			{
				// Null when no row has that name; ListConsole treats that as a printer the
				// database does not track.
				return (PrinterRow) Rows.Find(nmPrinter);
			}
		}

		public class PrinterRow : DataRow
		{
			internal PrinterRow(DataRowBuilder builder) : base(builder)
			{
			}

			public short stKeepHistory
			{
				// Casting throws InvalidCastException when the column holds DBNull.
				get { return (short) this["stKeepHistory"]; }
				set { this["stKeepHistory"] = value; }
			}

			public short stCopies
			{
				get { return (short) this["stCopies"]; }
				set { this["stCopies"] = value; }
			}

			public string nmAdmin
			{
				get { return (string) this["nmAdmin"]; }
				set { this["nmAdmin"] = value; }
			}

			public string dsPassword
			{
				get { return (string) this["dsPassword"]; }
				set { this["dsPassword"] = value; }
			}

			public string logPath
			{
				get { return (string) this["logPath"]; }
				set { this["logPath"] = value; }
			}

			/// <summary>
			/// Lets callers test for DBNull before the nmAdmin getter's cast would throw.
			/// </summary>
			public bool IsnmAdminNull()
			{
				return IsNull("nmAdmin");
			}

			public bool IslogPathNull()
			{
				return IsNull("logPath");
			}
		}
	}
}

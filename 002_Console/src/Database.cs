using System;
using System.Data;
using System.IO;
using Microsoft.Win32;
using Mono.Data.Sqlite;

namespace Console
{
	/// <summary>
	/// The printers' settings in a SQLite database: the file that Tools > Options sets, else
	/// printers.db beside the executable. Printer.sql, beside the executable too, makes the
	/// Printer table where the database lacks it.
	/// </summary>
	public class Database
	{
		private const string SETTINGS_KEY = @"Software\PrinterConsole";
		private static readonly string[] COLUMNS = { "nmPrinter", "stKeepHistory", "stCopies", "nmAdmin", "dsPassword", "logPath" };

		/// <summary>
		/// The database file, kept under HKEY_CURRENT_USER.
		/// </summary>
		public static string Location
		{
			get
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SETTINGS_KEY))
				{
					string file = key == null ? null : key.GetValue("Database") as string;
					return string.IsNullOrEmpty(file) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "printers.db") : file;
				}
			}
			set
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SETTINGS_KEY))
					key.SetValue("Database", value);
			}
		}

		private SqliteConnection Connect()
		{
			SqliteConnection conn = new SqliteConnection("Data Source=" + Location);
			conn.Open();
			using (SqliteCommand cmd = new SqliteCommand("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = 'Printer'", conn))
			{
				if (Convert.ToInt32(cmd.ExecuteScalar()) == 0)
				{
					cmd.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Printer.sql"));
					cmd.ExecuteNonQuery();
				}
			}
			return conn;
		}

		/// <summary>
		/// Loads every row of the Printer table.
		/// </summary>
		public void Get(DSPrinter ds)
		{
			using (SqliteConnection conn = Connect())
			using (SqliteDataAdapter da = new SqliteDataAdapter("SELECT " + string.Join(", ", COLUMNS) + " FROM Printer", conn))
				da.Fill(ds.Printer);
		}

		/// <summary>
		/// Saves every changed row. A row that fails keeps its error (HasErrors) and the others
		/// are saved.
		/// </summary>
		public void Set(DSPrinter ds)
		{
			using (SqliteConnection conn = Connect())
			using (SqliteDataAdapter da = new SqliteDataAdapter())
			{
				da.InsertCommand = Command(conn, "INSERT INTO Printer (" + string.Join(", ", COLUMNS) + ") VALUES (@" + string.Join(", @", COLUMNS) + ")");
				da.UpdateCommand = Command(conn, "UPDATE Printer SET stKeepHistory = @stKeepHistory, stCopies = @stCopies, nmAdmin = @nmAdmin, dsPassword = @dsPassword, logPath = @logPath WHERE nmPrinter = @nmPrinter");
				da.ContinueUpdateOnError = true;
				da.Update(ds.Printer);
			}
		}

		private static SqliteCommand Command(SqliteConnection conn, string sql)
		{
			SqliteCommand cmd = new SqliteCommand(sql, conn);
			foreach (string column in COLUMNS)
				cmd.Parameters.Add(new SqliteParameter("@" + column) { SourceColumn = column });
			return cmd;
		}

		/// <summary>
		/// True when copy counting can be queried: the Printer table's stCopies column answers.
		/// </summary>
		public bool canQueryMFCopy()
		{
			try
			{
				using (SqliteConnection conn = Connect())
				using (SqliteCommand cmd = new SqliteCommand("SELECT stCopies FROM Printer LIMIT 1", conn))
					cmd.ExecuteScalar();
				return true;
			}
			catch (SqliteException)
			{
				return false;
			}
		}
	}
}

/*
 * Drives the console's forms through their menus and dialogs, then checks the list text, the rows
 * reloaded from the database and the lines a loopback listener receives from PSSChgNotifier. Save
 * and Row go through Database, so each test sees what was really stored. Properties selects rows
 * and opens the properties dialog, and the handlers given to Answer act on the windows that flow
 * shows, in the order the test lists them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Console;
using Nordanix.PrintSpy;
using Xunit;

public class ConsoleTests : Sample
{
	/// <summary>
	/// Expected texts come from the resources, so the assertions follow the resource strings rather
	/// than literals.
	/// </summary>
	private static string S(string key)
	{
		return Global.strings.GetString(key);
	}

	/// <summary>
	/// The main window as Main starts it: shown, so that its list has a selection.
	/// </summary>
	private static frmConsole Shown()
	{
		frmConsole form = new frmConsole();
		form.Show();
		return form;
	}

	private static void Save(string name, short keepHistory)
	{
		// A fresh DataSet makes the row Added, so Set runs the INSERT command.
		DSPrinter ds = new DSPrinter();
		ds.Printer.AddPrinterRow(name, keepHistory, 0, null, null, null);
		new Database().Set(ds);
	}

	/// <summary>
	/// Reloads from the file, so assertions see what was saved rather than a form's copy; null when
	/// the printer has no row.
	/// </summary>
	private static DSPrinter.PrinterRow Row(string name)
	{
		DSPrinter ds = new DSPrinter();
		new Database().Get(ds);
		return ds.Printer.FindBynmPrinter(name);
	}

	private static string[] Items(ListView list)
	{
		// Each item as "name status", where SubItems[1] holds the tracking status.
		return list.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text).ToArray();
	}

	/// <summary>
	/// Selects the printers in the console's list and opens their properties.
	/// </summary>
	private static void Properties(frmConsole form, params string[] names)
	{
		ListConsole list = (ListConsole) form.Controls["listPrinters"];
		foreach (ListViewItem item in list.Items)
			item.Selected = names.Contains(item.Text);
		list.OnProperties();
	}

	private static void Check(Form form, string box)
	{
		((CheckBox) form.Controls[box]).Checked = true;
	}

	[Fact]
	public void StartListsLocalPrintersWithTrackingStatus()
	{
		// Saved before the window opens, because the list reads the database only when it is
		// filled.
		Save("Diretoria", 1);
		using (frmConsole form = Shown())
		{
			Assert.Equal(S("DS_TITLE"), form.Text);
			Assert.Equal(new[] { "Financeiro Não", "Recepção Não", "Diretoria Sim", "Arquivo Não" }, Items((ListView) form.Controls["listPrinters"]));
		}
	}

	[Fact]
	public void ViewMenuSetsTheViewAndChecksOnlyItsItem()
	{
		using (frmConsole form = Shown())
		{
			// The third top menu holds the four views in the order of the views array.
			Menu view = form.Menu.MenuItems[2];
			View[] views = { View.LargeIcon, View.SmallIcon, View.List, View.Details };
			for (int i = 0; i < views.Length; i++)
			{
				view.MenuItems[i].PerformClick();
				Assert.Equal(views[i], ((ListView) form.Controls["listPrinters"]).View);
				// After each click only the clicked item's index is checked.
				Assert.Equal(new[] { i }, Enumerable.Range(0, 4).Where(j => view.MenuItems[j].Checked));
			}
		}
	}

	[Fact]
	public void RefreshRebuildsTheList()
	{
		using (frmConsole form = Shown())
		{
			// Saved after the list was filled, so only the refresh command can show it.
			Save("Financeiro", 1);
			form.Menu.MenuItems[1].MenuItems[0].PerformClick();
			Assert.Equal(new[] { "Financeiro Sim", "Recepção Não", "Diretoria Não", "Arquivo Não" }, Items((ListView) form.Controls["listPrinters"]));
		}
	}

	[Fact]
	public void SelectingAPrinterShowsProperties()
	{
		using (frmConsole form = Shown())
		{
			ListView list = (ListView) form.Controls["listPrinters"];
			// Hidden until a printer is selected.
			Assert.False(form.Menu.MenuItems[1].MenuItems[2].Visible);
			list.Items[0].Selected = true;
			Assert.True(form.Menu.MenuItems[1].MenuItems[2].Visible);
			Assert.Equal(form.Menu.MenuItems[1].MenuItems[2].Text, list.ContextMenu.MenuItems[0].Text);
		}
	}

	[Fact]
	public void ExitClosesTheWindow()
	{
		frmConsole form = Shown();
		form.Menu.MenuItems[0].MenuItems[0].PerformClick();
		// No using here: the exit command disposes the form itself.
		Assert.True(form.IsDisposed);
	}

	[Fact]
	public void CopyCountingFollowsThePrintersModel()
	{
		using (frmConsole form = Shown())
		{
			string[] seen = new string[3];
			string[] names = { "Diretoria", "Financeiro", "Recepção" };
			for (int i = 0; i < names.Length; i++)
				using (Answer(f =>
				{
					// The lambda runs inside Properties in the same iteration, so i still names
					// the printer being opened.
					seen[i] = f.Text + " " + f.Controls["checkBoxAccountCopy"].Visible + " " + f.Controls["buttonAuth"].Visible;
					Click(f, "buttonCancel");
				}))
					Properties(form, names[i]);
			// Diretoria shows both the copy box and the admin button, Financeiro only the box,
			// Recepção neither.
			Assert.Equal(new[] { S("TITLE_PROPERTIES_OF") + "Diretoria True True", S("TITLE_PROPERTIES_OF") + "Financeiro True False", S("TITLE_PROPERTIES_OF") + "Recepção False False" }, seen);
		}
	}

	/// <summary>
	/// Stands for the tracking service until stopped: records each change, then answers it.
	/// </summary>
	private static TcpListener Service(List<string> received)
	{
		// Listens where PSSChgNotifier connects by default, so it must be started before the OK
		// that notifies.
		TcpListener service = new TcpListener(IPAddress.Loopback, PSSChgNotifier.DefaultPort);
		service.Start();
		new Thread(() =>
		{
			try
			{
				while (true)
					using (TcpClient client = service.AcceptTcpClient())
					using (StreamReader reader = new StreamReader(client.GetStream()))
					using (StreamWriter writer = new StreamWriter(client.GetStream()))
					{
						received.Add(reader.ReadLine());
						// Disposing the writer flushes the reply, which the notifier's ReadLine
						// waits for.
						writer.WriteLine("OK");
					}
			}
			catch (System.Exception)
			{
				// Stop ends the loop: in Accept it throws a SocketException, before it an
				// InvalidOperationException.
			}
		}).Start();
		return service;
	}

	[Fact]
	public void OkSavesUpdatesTheListAndNotifiesTheService()
	{
		List<string> received = new List<string>();
		TcpListener service = Service(received);
		using (frmConsole form = Shown())
		{
			using (Answer(f => { Check(f, "checkBoxKeepHistory"); Click(f, "buttonOk"); }))
				Properties(form, "Financeiro");
			// Stopped before asserting, so no further line is added during the checks.
			service.Stop();
			// One line per change: the change's name, a space, then the printer's name.
			Assert.Equal(new[] { "ktKeepHistoryOn Financeiro" }, received);
			Assert.Equal(1, Row("Financeiro").stKeepHistory);
			Assert.Equal("Financeiro Sim", Items((ListView) form.Controls["listPrinters"])[0]);
		}
	}

	[Fact]
	public void ServiceNotAnsweringWarnsAndTheSaveStands()
	{
		using (frmConsole form = Shown())
		{
			string warning = null;
			// No listener runs, so the notifier throws and a warning titled DS_TITLE appears; the
			// row is still written.
			using (Answer(f => { Check(f, "checkBoxKeepHistory"); Click(f, "buttonOk"); }, box => { warning = box.Text; box.Close(); }))
				Properties(form, "Recepção");
			Assert.Equal(S("DS_TITLE"), warning);
			Assert.Equal(1, Row("Recepção").stKeepHistory);
		}
	}

	[Fact]
	public void MixedSelectionIsIndeterminateAndOkKeepsEachRow()
	{
		// Financeiro stored as 1 and Recepção without a row make the shared check box
		// indeterminate.
		Save("Financeiro", 1);
		using (frmConsole form = Shown())
		{
			string seen = null;
			using (Answer(f => { seen = f.Text + " " + ((CheckBox) f.Controls["checkBoxKeepHistory"]).CheckState; Click(f, "buttonOk"); }))
				Properties(form, "Financeiro", "Recepção");
			Assert.Equal(S("TITLE_SELECTED_ITENS_PROPERTIES") + " Indeterminate", seen);
			Assert.Equal(1, Row("Financeiro").stKeepHistory);
			// OK with the box left indeterminate keeps each printer's own value, 1 and 0.
			Assert.Equal(0, Row("Recepção").stKeepHistory);

			// Set to the first printer's value, only the printer that changes is notified.
			List<string> received = new List<string>();
			TcpListener service = Service(received);
			using (Answer(f => { ((CheckBox) f.Controls["checkBoxKeepHistory"]).CheckState = CheckState.Checked; Click(f, "buttonOk"); }))
				Properties(form, "Financeiro", "Recepção");
			service.Stop();
			// Financeiro already had 1, so only Recepção changes and only it is notified.
			Assert.Equal(new[] { "ktKeepHistoryOn Recepção" }, received);
			Assert.Equal(1, Row("Recepção").stKeepHistory);
		}
	}

	[Fact]
	public void CountingWithCredentialsAsksForThemUntilGiven()
	{
		using (frmConsole form = Shown())
		{
			int logins = 0;
			// The login is cancelled once, the properties are confirmed again, and the second
			// login gives a name and password.
			using (Answer(
				f => { Check(f, "checkBoxAccountCopy"); Click(f, "buttonOk"); },
				box => box.Close(),
				login => { logins++; Click(login, "buttonCancel"); },
				printer => Click(printer, "buttonOk"),
				box => box.Close(),
				login => { logins++; login.Controls["textUser"].Text = "admin"; login.Controls["textPwd"].Text = "segredo"; Click(login, "buttonOk"); }))
				Properties(form, "Diretoria");
			DSPrinter.PrinterRow row = Row("Diretoria");
			Assert.Equal(2, logins);
			Assert.Equal(3, row.stCopies);
			Assert.Equal("admin", row.nmAdmin);
			Assert.NotEqual("segredo", row.dsPassword);
			// Stored through GetPwd, so the text is valid Base64 and not the typed password.
			Assert.NotEmpty(System.Convert.FromBase64String(row.dsPassword));
		}
	}

	[Fact]
	public void CountingFromALogAsksForItsFolder()
	{
		using (frmConsole form = Shown())
		{
			using (Answer(
				f => { Check(f, "checkBoxAccountCopy"); Click(f, "buttonOk"); },
				box => box.Close(),
				path => { path.Controls["textPath"].Text = "/var/log/copias"; Click(path, "buttonOk"); }))
				Properties(form, "Arquivo");
			// Arquivo asks for a log folder instead of a login.
			Assert.Equal(6, Row("Arquivo").stCopies);
			Assert.Equal("/var/log/copias", Row("Arquivo").logPath);
		}
	}

	[Fact]
	public void OptionsSetTheDatabaseThatRefreshListsFrom()
	{
		string other = Db + ".outro";
		// Saves under a second file, then points Location back so the window starts from the usual
		// database.
		Database.Location = other;
		Save("Arquivo", 1);
		Database.Location = Db;
		using (frmConsole form = Shown())
		{
			using (Answer(f => { f.Controls["textDatabase"].Text = other; Click(f, "buttonOk"); }))
				form.Menu.MenuItems[3].MenuItems[0].PerformClick();
			// The options dialog's OK wrote the new file into the setting.
			Assert.Equal(other, Database.Location);
			form.Menu.MenuItems[1].MenuItems[0].PerformClick();
			// Arquivo is fourth in the list and is tracked only in the second file.
			Assert.Equal("Arquivo Sim", Items((ListView) form.Controls["listPrinters"])[3]);
		}
		File.Delete(other);
	}

	[Fact]
	public void SetThenGetGivesTheRowBack()
	{
		DSPrinter ds = new DSPrinter();
		ds.Printer.AddPrinterRow("Diretoria", 1, 3, "admin", "x", "/tmp");
		new Database().Set(ds);
		DSPrinter.PrinterRow row = Row("Diretoria");
		// The shorts come back boxed as short, so they match the typed values.
		Assert.Equal(new object[] { "Diretoria", (short) 1, (short) 3, "admin", "x", "/tmp" }, row.ItemArray);
		Assert.True(new Database().canQueryMFCopy());
	}

	[Fact]
	public void RowThatFailsToSaveKeepsItsErrorAndTheOthersAreSaved()
	{
		Save("Financeiro", 0);
		DSPrinter ds = new DSPrinter();
		new Database().Get(ds);
		ds.Printer.FindBynmPrinter("Financeiro").stKeepHistory = 1;
		ds.Printer.AddPrinterRow("Recepção", 1, 0, null, null, null);
		// With the file gone, Connect recreates an empty Printer table; the UPDATE for Financeiro
		// then affects no row, and ContinueUpdateOnError records that on the row while the INSERT
		// for Recepção still runs.
		File.Delete(Db);
		new Database().Set(ds);
		Assert.True(ds.Printer.FindBynmPrinter("Financeiro").HasErrors);
		Assert.False(ds.Printer.FindBynmPrinter("Recepção").HasErrors);
		Assert.Equal(1, Row("Recepção").stKeepHistory);
	}

	[Fact]
	public void CopiesCannotBeQueriedWithoutTheirColumn()
	{
		using (Mono.Data.Sqlite.SqliteConnection conn = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + Db))
		{
			conn.Open();
			// The table exists, so Connect skips Printer.sql, and selecting stCopies fails.
			new Mono.Data.Sqlite.SqliteCommand("CREATE TABLE Printer (nmPrinter TEXT PRIMARY KEY, stKeepHistory INTEGER)", conn).ExecuteNonQuery();
		}
		Assert.False(new Database().canQueryMFCopy());
	}

	[Fact]
	public void NotifyingWithNoServiceThrows()
	{
		PSSChgNotifier changes = new PSSChgNotifier();
		// Open only records the address; the null endpoint means DefaultPort, and with nothing
		// listening the connection in OnChange throws.
		changes.Open("ncacn_ip_tcp", "localhost", null, false);
		Assert.ThrowsAny<SocketException>(() => changes.OnChange(PSSChgNotifier.Change.ktKeepHistoryOn, "Financeiro"));
	}
}

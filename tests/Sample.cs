using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Console;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The printers that the spooler stand-in serves to the tests, and a database of their own.
/// </summary>
public class Sample : IDisposable
{
	public static readonly string Printers = Path.Combine(Path.GetTempPath(), "test-printers.txt");
	public readonly string Db = Path.GetTempFileName();
	// The user's own setting, which an empty one stands for when there is none.
	private readonly string savedLocation = Registry.CurrentUser.CreateSubKey(@"Software\PrinterConsole").GetValue("Database", "") as string;
	// LoadHdw reads the models beside the executable, which here is the test runner's host.
	private readonly string models = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "PrinterHdw.xml");

	public Sample()
	{
		File.WriteAllText(Printers,
			"# name|driver|networked|duplex|papers\n" +
			"Financeiro|Acme LaserPro 4000|0|1|1=Letter,9=A4\n" +
			"Recepção|Acme InkJet 200|0|0|9=A4\n" +
			"Diretoria|Contoso MFP 7000|0|1|9=A4\n" +
			"Arquivo|Contoso Copier 500|0|0|8=" + new string('x', 64) + ",9=A4\n" +
			"Engenharia|Acme LaserPro 6000|1|1|9=A4\n");
		Environment.SetEnvironmentVariable("WINSPOOL_PRINTERS", Printers);
		File.Delete(Db);
		Database.Location = Db;
		File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrinterHdw.xml"), models, true);
	}

	public void Dispose()
	{
		Database.Location = savedLocation;
		File.Delete(Db);
		File.Delete(models);
	}

	/// <summary>
	/// Answers the modal dialogs that come on top while it runs, in order, and closes any beyond
	/// them. A dialog that comes back on top is answered again.
	/// Each answer runs from the message queue, so that the dialogs it opens are answered too.
	/// </summary>
	public static Timer Answer(params Action<Form>[] answers)
	{
		Timer timer = new Timer { Interval = 50 };
		Queue<Action<Form>> next = new Queue<Action<Form>>(answers);
		Form last = null;
		timer.Tick += delegate
		{
			Form top = Application.OpenForms.Count == 0 ? null : Application.OpenForms[Application.OpenForms.Count - 1];
			if (top == null || !top.Modal || !top.Visible || top == last)
				return;
			last = top;
			Action<Form> answer = next.Count > 0 ? next.Dequeue() : f => f.Close();
			top.BeginInvoke((MethodInvoker) delegate
			{
				try
				{
					answer(top);
				}
				catch
				{
					top.Close();
				}
			});
		};
		timer.Start();
		return timer;
	}

	public static void Click(Form form, string button)
	{
		((Button) form.Controls[button]).PerformClick();
	}
}

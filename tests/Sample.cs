using System;
using System.IO;
using System.Windows.Forms;
using Console;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The printers that the spooler stand-in serves to the tests, and a database of their own.
/// </summary>
public class Sample : IDisposable
{
	public static readonly string Printers = Path.Combine(Path.GetTempPath(), "test-printers.txt");
	public readonly string Db = Path.GetTempFileName();
	private readonly string savedLocation = Database.Location;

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
	}

	public void Dispose()
	{
		Database.Location = savedLocation;
		File.Delete(Db);
	}

	/// <summary>
	/// Answers the modal dialogs that open while it runs, in order, and closes any beyond them.
	/// </summary>
	public static Timer Answer(params Action<Form>[] answers)
	{
		Timer timer = new Timer { Interval = 50 };
		int next = 0;
		Form handled = null;
		timer.Tick += delegate
		{
			Form top = Application.OpenForms.Count == 0 ? null : Application.OpenForms[Application.OpenForms.Count - 1];
			if (top == null || top == handled || !top.Modal)
				return;
			handled = top;
			if (next < answers.Length)
				answers[next++](top);
			else
				top.Close();
		};
		timer.Start();
		return timer;
	}

	public static void Click(Form form, string button)
	{
		((Button) form.Controls[button]).PerformClick();
	}
}

/*
 * Checks the printer wrapper against the five printers that the Sample base class writes before
 * each test. The tests cover listing all, local and networked names; reading a printer's model,
 * duplex flag, network flag and papers; reporting failures through LastErrorMessage; and releasing
 * the held printer.
 */
using System.Collections;
using System.ComponentModel;
using Nordanix.PrintingServices;
using Xunit;

public class PrintingServicesTests : Sample
{
	/// <summary>
	/// Exposes whether the inherited pPrinter pointer is set, so a test can see it being released.
	/// </summary>
	private class Probe : MgdPrinter
	{
		public unsafe bool Holds { get { return pPrinter != null; } }
	}

	[Fact]
	public void ListsAllLocalAndNetworkedPrinters()
	{
		MgdPrinter printer = new MgdPrinter();
		Queue all = new Queue(), local = new Queue(), networked = new Queue();
		Assert.True(printer.Get(null, all));
		Assert.True(printer.GetLocal(null, local));
		Assert.True(printer.GetNetworked(null, networked));
		// The expected order is the row order in Sample's file, and Engenharia is the only row
		// marked networked.
		Assert.Equal(new object[] { "Financeiro", "Recepção", "Diretoria", "Arquivo", "Engenharia" }, all.ToArray());
		Assert.Equal(new object[] { "Financeiro", "Recepção", "Diretoria", "Arquivo" }, local.ToArray());
		Assert.Equal(new object[] { "Engenharia" }, networked.ToArray());
	}

	[Fact]
	public void ListingAnotherComputerFailsWithTheError()
	{
		MgdPrinter printer = new MgdPrinter();
		Queue q = new Queue();
		Assert.False(printer.Get(@"\\outro", q));
		Assert.False(printer.GetNetworked(@"\\outro", q));
		// Neither failed call adds anything to the shared queue.
		Assert.Empty(q);
		Assert.Equal(new Win32Exception(1722).Message, printer.LastErrorMessage);
	}

	[Fact]
	public void OpenReadsModelDuplexNetworkAndPapers()
	{
		MgdPrinter printer = new MgdPrinter();
		Assert.True(printer.Open("Financeiro"));
		Assert.Equal("Acme LaserPro 4000", printer.getModel());
		Assert.True(printer.CanDuplex());
		Assert.False(printer.isNetworked());
		Assert.Equal(2, printer.PaperCount);
		// Index 1 is Financeiro's second paper entry, "9=A4", so the Id comes from the text before
		// the equals sign.
		Assert.Equal(9, printer.Papers[1].Id);
		Assert.Equal("A4", printer.Papers[1].Name);

		Assert.True(printer.Open("Engenharia"));
		Assert.True(printer.isNetworked());
		Assert.True(printer.Open("Recepção"));
		Assert.False(printer.CanDuplex());
	}

	[Fact]
	public void PaperNameFillingAllSixtyFourCharactersIsKeptWhole()
	{
		MgdPrinter printer = new MgdPrinter();
		Assert.True(printer.Open("Arquivo"));
		Assert.Equal(new string('x', 64), printer.Papers[0].Name);
	}

	[Fact]
	public void OpeningAnUnknownPrinterFailsWithTheError()
	{
		MgdPrinter printer = new MgdPrinter();
		Assert.False(printer.Open("Nenhuma"));
		Assert.Equal(new Win32Exception(1801).Message, printer.LastErrorMessage);
		// A failed Open leaves the model empty.
		Assert.Equal("", printer.getModel());
	}

	[Fact]
	public void DtorReleasesThePrinterOnce()
	{
		Probe printer = new Probe();
		Assert.True(printer.Open("Financeiro"));
		Assert.True(printer.Holds);
		printer.__dtor();
		Assert.False(printer.Holds);
		// A second call, made after the pointer is already cleared, must not throw.
		printer.__dtor();
	}
}

/*
 * Lists this machine's printer names three ways, all, local and networked, each gathered by
 * MgdPrinter into its own Queue and printed comma-joined. Then, when a printer name is given as
 * the first argument, it opens that printer and prints its model, duplex and network flags and
 * each paper's id and name.
 */
using System;
using System.Collections;
using Nordanix.PrintingServices;

// Lists this machine's printers (all, local, networked), then opens the one named on the command
// line and prints what MgdPrinter reads of it.
class Program
{
    static void Main(string[] args)
    {
        MgdPrinter printer = new MgdPrinter();
        Queue all = new Queue(), local = new Queue(), networked = new Queue();
        printer.Get(null, all);
        printer.GetLocal(null, local);
        printer.GetNetworked(null, networked);
        Console.WriteLine("All: " + string.Join(", ", all.ToArray()));
        Console.WriteLine("Local: " + string.Join(", ", local.ToArray()));
        Console.WriteLine("Networked: " + string.Join(", ", networked.ToArray()));
        // With no argument the run ends after the three lists.
        if (args.Length == 0)
            return;
        // On failure LastErrorMessage gives the reason and nothing more is read.
        if (!printer.Open(args[0]))
        {
            Console.WriteLine(args[0] + ": " + printer.LastErrorMessage);
            return;
        }
        Console.WriteLine("Model: " + printer.getModel());
        Console.WriteLine("Duplex: " + printer.CanDuplex());
        Console.WriteLine("Networked: " + printer.isNetworked());
        for (int i = 0; i < printer.PaperCount; i++)
            Console.WriteLine("Paper " + printer.Papers[i].Id + ": " + printer.Papers[i].Name);
        // Reached only after a successful Open; both early returns leave without calling it.
        printer.__dtor();
    }
}

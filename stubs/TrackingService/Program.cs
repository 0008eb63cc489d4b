// Stand-in for the print tracking service, which these machines lack. It listens on loopback at
// the port that the Console's PSSChgNotifier uses by default (7515), or at the one given on the
// command line, prints each change it receives with the printer's name, and answers each one.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

class TrackingService
{
    static void Main(string[] args)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 7515);
        listener.Start();
        Console.WriteLine("Listening on " + listener.LocalEndpoint);
        while (true)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (StreamReader reader = new StreamReader(client.GetStream()))
            using (StreamWriter writer = new StreamWriter(client.GetStream()))
            {
                string line = reader.ReadLine();
                if (line == null)
                    continue;
                string[] change = line.Split(new char[] { ' ' }, 2);
                Console.WriteLine(change[0] + ": " + (change.Length > 1 ? change[1] : ""));
                writer.WriteLine("OK");
                writer.Flush();
            }
        }
    }
}

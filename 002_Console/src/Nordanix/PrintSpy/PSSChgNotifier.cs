using System;
using System.IO;
using System.Net.Sockets;

namespace Nordanix.PrintSpy
{
	/// <summary>
	/// Tells the tracking service of a change to a printer's settings over TCP: one text line
	/// with the change and the printer's name, which the service answers with one line.
	/// </summary>
	public class PSSChgNotifier
	{
		/// <summary>
		/// The service's port when the endpoint names none.
		/// </summary>
		public const int DefaultPort = 7515;

		public enum Change
		{
			ktKeepHistoryOn,
			ktKeepHistoryOff,
			ktAccountCopyYes,
			ktAccountCopyNo
		}

		private string networkAddress;
		private string endpoint;

		/// <summary>
		/// Records the binding, as an RPC binding does: nothing connects before a change is sent,
		/// so this does not fail when the service is not running.
		/// </summary>
		public void Open(string protocolSequence, string networkAddress, string endpoint, bool option)
		{
			this.networkAddress = networkAddress;
			this.endpoint = endpoint;
		}

		/// <summary>
		/// Sends the change and waits for the reply; throws when the service cannot be reached or
		/// does not answer.
		/// </summary>
		public void OnChange(Change change, string printer)
		{
			using (TcpClient client = new TcpClient(networkAddress, endpoint == null ? DefaultPort : int.Parse(endpoint)))
			using (StreamReader reader = new StreamReader(client.GetStream()))
			using (StreamWriter writer = new StreamWriter(client.GetStream()))
			{
				client.ReceiveTimeout = 5000;
				writer.WriteLine(change + " " + printer);
				writer.Flush();
				if (reader.ReadLine() == null)
					throw new IOException("The service closed the connection without an answer.");
			}
		}
	}
}

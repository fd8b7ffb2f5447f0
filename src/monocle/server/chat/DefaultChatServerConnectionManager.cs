using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace jalvabex.prirovex.monocle.server.chat
{
	/// <summary>
	/// The chat server's line transport: a TCP connection carrying UTF-8 text lines. Connecting
	/// and reading run in the background; received lines wait in a queue until ReadLine takes
	/// them on the main thread.
	/// </summary>
	public class DefaultChatServerConnectionManager
	{
		private readonly object sync = new object();
		private readonly ConcurrentQueue<string> receivedLines = new ConcurrentQueue<string>();
		private TcpClient client;
		private StreamWriter writer;
		private volatile bool connected;
		private volatile bool connecting;

		public bool IsConnected
		{
			get { return connected; }
		}

		public bool IsConnecting
		{
			get { return connecting; }
		}

		/// <summary>
		/// Drops any current connection and starts connecting; IsConnected turns true once the
		/// connection is up, and false again when it is lost.
		/// </summary>
		public void Connect(string host, int port)
		{
			Close();

			TcpClient newClient = new TcpClient();
			lock (sync)
			{
				client = newClient;
				connecting = true;
			}

			newClient.ConnectAsync(host, port).ContinueWith((Task task) =>
			{
				lock (sync)
				{
					if (client != newClient)
					{
						newClient.Close();
						return;
					}
					connecting = false;
					if (task.IsFaulted || task.IsCanceled)
					{
						UnityEngine.Debug.LogWarningFormat("[ChatServer] Connect to {0}:{1} failed: {2}", host, port,
							task.Exception == null ? "cancelled" : task.Exception.GetBaseException().Message);
						client = null;
						newClient.Close();
						return;
					}

					NetworkStream stream = newClient.GetStream();
					writer = new StreamWriter(stream, new UTF8Encoding(false));
					writer.NewLine = "\n";
					writer.AutoFlush = true;
					connected = true;

					Thread reader = new Thread(() => ReadLines(newClient, stream));
					reader.IsBackground = true;
					reader.Start();
				}
			});
		}

		/// <summary>
		/// The next received line, or null when none is waiting.
		/// </summary>
		public string ReadLine()
		{
			string line;
			return receivedLines.TryDequeue(out line) ? line : null;
		}

		public void WriteLine(string line)
		{
			lock (sync)
			{
				if (!connected || writer == null)
				{
					return;
				}
				try
				{
					writer.WriteLine(line);
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogWarningFormat("[ChatServer] Send failed: {0}", e.Message);
					CloseLocked();
				}
			}
		}

		public void Close()
		{
			lock (sync)
			{
				CloseLocked();
			}
		}

		private void CloseLocked()
		{
			connected = false;
			connecting = false;
			writer = null;
			if (client != null)
			{
				client.Close();
				client = null;
			}
		}

		private void ReadLines(TcpClient readerClient, NetworkStream stream)
		{
			try
			{
				using (StreamReader reader = new StreamReader(stream, new UTF8Encoding(false)))
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						if (line.Length > 0)
						{
							receivedLines.Enqueue(line);
						}
					}
				}
			}
			catch (Exception)
			{
				// The connection was closed or lost.
			}

			lock (sync)
			{
				if (client == readerClient)
				{
					CloseLocked();
				}
			}
		}
	}
}

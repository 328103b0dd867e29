// Stand-in for the content server (the app's bundles.cdn.example host, and any other host the
// code asks for when a run sets HTTP_PROXY to this server): serves the files of one folder over
// plain HTTP on 127.0.0.1, for any host name, also for the absolute-form request line a proxy gets.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public sealed class CdnServer : IDisposable
{
	readonly TcpListener listener;
	readonly string root;

	/// <summary>The port the server listens on (the bound one when started with port 0).</summary>
	public int Port { get; private set; }

	/// <summary>The base address, e.g. http://127.0.0.1:18080/ (also usable as HTTP_PROXY).</summary>
	public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

	CdnServer(string folder, int port)
	{
		root = Path.GetFullPath(folder);
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		new Thread(AcceptLoop) { IsBackground = true, Name = "Cdn" }.Start();
	}

	/// <summary>Serves folder on 127.0.0.1:port (0 picks a free port, see Port) until disposed.</summary>
	public static CdnServer Start(string folder, int port)
	{
		return new CdnServer(folder, port);
	}

	public void Dispose()
	{
		listener.Stop();
	}

	void AcceptLoop()
	{
		while (true)
		{
			TcpClient client;
			try { client = listener.AcceptTcpClient(); }
			catch (Exception) { return; }
			Task.Run(() => Serve(client));
		}
	}

	void Serve(TcpClient client)
	{
		using (client)
		{
			try
			{
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				string requestLine = reader.ReadLine();
				string line;
				while ((line = reader.ReadLine()) != null && line.Length > 0) { }
				if (requestLine == null)
					return;
				string[] parts = requestLine.Split(' ');
				string file = parts.Length >= 2 ? FileFor(parts[1]) : null;
				int status = 200;
				byte[] body;
				if (file == string.Empty)
					body = Encoding.ASCII.GetBytes("Cdn stand-in\n");
				else if (file != null && File.Exists(file))
					body = File.ReadAllBytes(file);
				else
				{
					status = 404;
					body = Encoding.ASCII.GetBytes("Not Found\n");
				}
				string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\n"
					+ "Content-Type: " + (status == 200 && file != string.Empty ? "application/octet-stream" : "text/plain") + "\r\n"
					+ "Content-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
				byte[] headBytes = Encoding.ASCII.GetBytes(head);
				stream.Write(headBytes, 0, headBytes.Length);
				if (parts[0] != "HEAD")
					stream.Write(body, 0, body.Length);
				client.Client.Shutdown(SocketShutdown.Send);
			}
			catch (Exception) { }
		}
	}

	// The file a request target names: string.Empty for "/", null when it leaves the folder.
	string FileFor(string target)
	{
		if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
		{
			int slash = target.IndexOf('/', target.IndexOf("//", StringComparison.Ordinal) + 2);
			target = slash < 0 ? "/" : target.Substring(slash);
		}
		int cut = target.IndexOfAny(new[] { '?', '#' });
		if (cut >= 0)
			target = target.Substring(0, cut);
		string path = Uri.UnescapeDataString(target).TrimStart('/');
		if (path.Length == 0)
			return string.Empty;
		string full = Path.GetFullPath(Path.Combine(root, path));
		return full.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? full : null;
	}
}

static class CdnProgram
{
	public static int Main(string[] args)
	{
		int port;
		if (args.Length != 2 || !Directory.Exists(args[0]) || !int.TryParse(args[1], out port))
		{
			Console.Error.WriteLine("usage: Cdn FOLDER PORT");
			return 2;
		}
		CdnServer server = CdnServer.Start(args[0], port);
		Console.WriteLine("Cdn serving " + Path.GetFullPath(args[0]) + " on " + server.Url);
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}
}

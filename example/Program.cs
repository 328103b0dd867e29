// The start: `dotnet run --project example -- [PERSISTENT_DIR [STREAMING_DIR]]`, then one command
// a line on standard input (see README). Frames run in real time between commands.
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		string here = Directory.GetCurrentDirectory();
		Host.Start(args.Length > 0 ? args[0] : Path.Combine(here, "persistent"), args.Length > 1 ? args[1] : Path.Combine(here, "streaming"));
		Host.Run(0.1f);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			try
			{
				if (!Host.Execute(line)) return 0;
			}
			catch (Exception e)
			{
				Console.WriteLine("command failed: " + e.Message);
			}
		}
		UnityEngine.Engine.Quit();
		return 0;
	}
}

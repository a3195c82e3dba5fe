// Stands in for the game's server: starts it on 127.0.0.1. Arguments: [port, default 8765] [data folder, default the repo's data/].
using System;
using System.Runtime.InteropServices;
using System.Threading;

public static class Program
{
	public static int Main(string[] inArgs)
	{
		int port = 8765;
		if (inArgs.Length > 0 && !int.TryParse(inArgs[0], out port))
		{
			Console.WriteLine("usage: GameServer [port] [data folder]");
			return 1;
		}
		GameServerStandIn server = new GameServerStandIn();
		server.Start(port, inArgs.Length > 1 ? inArgs[1] : null);

		ManualResetEventSlim stop = new ManualResetEventSlim();
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
		using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); }))
		{
			stop.Wait();
		}
		server.Stop();
		return 0;
	}
}

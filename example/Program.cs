/*
 * Runs the main screen without a display against a local GameServer on a free port. It points
 * ApiManager at that server, builds the scene, steps frames until it reports loaded, prints the UI
 * values and stops the server.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

public static class Program
{
	public static int FreePort()
	{
		// Port 0 lets the operating system pick an unused port, which is read back and released so
		// GameServer can bind it.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	public static void Main()
	{
		int port = FreePort();
		GameServer server = new GameServer(port);
		// Set before the scene is built; ApiManager composes every endpoint URL from this value at
		// each call.
		ApiManager.serverAddress = "http://127.0.0.1:" + port;
		MainScene scene = new MainScene();
		if (!scene.RunUntil(() => scene.Loaded))
		{
			Console.WriteLine("The main screen did not finish loading.");
		}
		BTMainUI ui = scene.ui;
		Console.WriteLine("Popups:      " + string.Join(" over ", ui.popupStack.Select(p => (BTPOPUP)Array.IndexOf(ui.popups, p))));
		Console.WriteLine("Nickname:    " + ui.nickname.text);
		Console.WriteLine("Flag:        " + ui.flag.sprite.name);
		Console.WriteLine("Ranking:     " + ui.ranking.text);
		Console.WriteLine("Kills:       total " + ui.totalKill.text + ", best " + ui.bestKill.text + ", average " + ui.avgKill.text);
		Console.WriteLine("Tank:        " + ui.tankName.text + " " + ui.tankDesc.text);
		Console.WriteLine("Mission:     " + ui.missionProgress.text);
		Console.WriteLine("Coins:       " + BTPlayerData.Intance.Coin);
		Console.WriteLine("Version:     " + ui.versionString.text);
		server.Stop();
	}
}

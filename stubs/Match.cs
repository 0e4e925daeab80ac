// Stand-ins for the match: the battle server and the match client, which live in the battle scene.
public static class ServerManager
{
	public static bool isStarted;

	public static void ServerStart() => isStarted = true;
}

public class TankClient3
{
	public static TankClient3 instance = new TankClient3();
	public bool isConnecting;
}

namespace TGNetController
{
}

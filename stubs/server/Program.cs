// Game-server stand-in (stands in for the game's PHP server and the cloud-score server): starts
// GameServer on 127.0.0.1 at GAME_SERVER_PORT (default 8085) and stays up until killed.
using System;
using System.Threading;

public static class Program
{
	public static void Main(string[] args)
	{
		int port;
		if (!int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port)) port = 8085;
		GameServer server = new GameServer();
		server.Start(port);
		Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + port + "/");
		Thread.Sleep(Timeout.Infinite);
	}
}

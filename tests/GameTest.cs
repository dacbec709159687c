using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The server stand-in, hosted in this process on a free port for every test.</summary>
public class ServerFixture : IDisposable
{
	public readonly GameServer Server = new GameServer();

	public ServerFixture()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Server.Start(port);
		Connection.precioUrl = "http://127.0.0.1:" + port + "/";
	}

	public void Dispose() { Server.Stop(); }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<ServerFixture> { }

/// <summary>
/// A test plays the game as play/ does: the scene built by GameScene, a device folder of its own,
/// and the player's commands.
/// </summary>
[Collection("game")]
public abstract class GameTest
{
	protected readonly ServerFixture fixture;
	protected readonly StringWriter output = new StringWriter();

	protected GameTest(ServerFixture fixture) { this.fixture = fixture; }

	/// <summary>Starts the game on a device folder (a new one unless given) and runs it until idle.</summary>
	protected string Start(string device = null)
	{
		device = device ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		EngineHost.DeviceDir = device;
		GameScene.Build();
		EngineHost.RunUntilIdle();
		return device;
	}

	/// <summary>Runs play/ commands, one a line.</summary>
	protected void Do(params string[] lines)
	{
		foreach (string line in lines) Commands.Run(line, output);
	}

	/// <summary>Runs play/ commands while the game server's address points at a closed port.</summary>
	protected void DoUnreachable(params string[] lines)
	{
		string server = Connection.precioUrl;
		Connection.precioUrl = "http://127.0.0.1:9/";
		try { Do(lines); }
		finally { Connection.precioUrl = server; }
	}

	/// <summary>What `show` prints now.</summary>
	protected string Show()
	{
		StringWriter w = new StringWriter();
		Commands.Show(w);
		return w.ToString();
	}

	protected static string TextAt(string path)
	{
		return EngineHost.FindPath(path).GetComponent<Text>().text;
	}
}

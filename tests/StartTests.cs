/*
 * Checks that a first start reaches Home with a server id above 0 and that a restart of the same
 * device keeps that id. It also checks that Home still opens, with id 0, when nothing answers at
 * the server address.
 */
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	public StartTests(ServerFixture f) : base(f) { }

	[Fact]
	public void FirstSessionReachesHomeAndResumesOnTheNextStart()
	{
		string device = Start();
		Assert.Contains("screen: Home", Show());
		Assert.True(God.Perfil.Id > 0);
		int id = God.Perfil.Id;

		Start(device);
		Assert.Contains("screen: Home", Show());
		Assert.Equal(id, God.Perfil.Id);
	}

	[Fact]
	public void SplashStillOpensHomeWhenNoServerAnswers()
	{
		string url = Connection.precioUrl;
		// Port 0 lets the OS choose a free port. Stopping the listener right away leaves that port
		// with nothing listening, so every request to it fails.
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		Connection.precioUrl = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/";
		closed.Stop();
		try
		{
			Start();
			Assert.Contains("screen: Home", Show());
			Assert.Equal(0, God.Perfil.Id);
		}
		finally { Connection.precioUrl = url; }
	}
}

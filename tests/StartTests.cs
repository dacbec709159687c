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
}

using Xunit;

public class PushTests : GameTest
{
	public PushTests(ServerFixture f) : base(f) { }

	[Fact]
	public void PushIdIsRegisteredOnHomeAndComesBackWithTheResumedProfile()
	{
		string device = Start();
		string pushId = null;
		OneSignal.GetIdsAvailable((id, token) => pushId = id);

		Start(device);
		Assert.Equal(pushId, God.Perfil.NotID);
	}
}

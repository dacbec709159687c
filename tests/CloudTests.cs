/*
 * Signs in under a fresh GAME_FB_ID, so the server holds no earlier data for it. Checks that a
 * score sent before Facebook login stays queued until login, and that a later save from a second
 * device does not replace the newer one until resolved.
 */
using System;
using Xunit;

public class CloudTests : GameTest
{
	public CloudTests(ServerFixture f) : base(f) { }

	string data;
	bool conflict;

	void Load()
	{
		// Cleared first, so a callback that never runs leaves data null.
		data = null;
		CloudScore.GetInstance().LoadFromCloud((d, c) => { data = d; conflict = c; });
		Do("wait 1");
	}

	[Fact]
	public void ScoreWaitsForFacebookThenSendsAndCloudSaveKeepsTheNewestVersion()
	{
		Environment.SetEnvironmentVariable("GAME_FB_ID", "fb-" + Guid.NewGuid().ToString("N"));
		try
		{
			Start();
			CloudScore cloud = CloudScore.GetInstance();
			cloud.SendScore(120);
			Do("wait 3");
			Assert.NotEqual("", Keys.GetString("Social_Cloud_Score_to_send_1", ""));
			Do("tap Idiomas onAccept", "tap Home ButtonFacebook", "wait 3");
			Assert.Equal("", Keys.GetString("Social_Cloud_Score_to_send_1", ""));
			bool loaded = false;
			cloud.LoadFriendScores(null, 0, ok => loaded = ok);
			Do("wait 1");
			Assert.True(loaded);
			Assert.Equal(120, cloud.GetMyCloudScore());

			cloud.SaveToCloud("level=3");
			Do("wait 1");
			Load();
			Assert.Equal("level=3", data);
			Assert.False(conflict);

			// A new device saves level=1 over the level=3 save. Loading still returns level=3 with
			// conflict set, until ResolveToCloud overwrites it.
			Start();
			Do("tap Idiomas onAccept", "tap Home ButtonFacebook");
			CloudScore.GetInstance().SaveToCloud("level=1");
			Do("wait 1");
			Load();
			Assert.Equal("level=3", data);
			Assert.True(conflict);
			CloudScore.GetInstance().ResolveToCloud("level=1");
			Do("wait 1");
			Load();
			Assert.Equal("level=1", data);
			Assert.False(conflict);
		}
		finally { Environment.SetEnvironmentVariable("GAME_FB_ID", null); }
	}
}

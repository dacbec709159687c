/*
 * Checks that a player who links Facebook, Google and email on one device is found again through
 * each of them on a fresh device. It also checks that a wrong email password is refused and that
 * direct play starts a game. The Facebook and Google ids are set through environment variables for
 * the run, and the previous values are restored in finally.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SignInTests : GameTest
{
	public SignInTests(ServerFixture f) : base(f) { }

	[Fact]
	public void FacebookGoogleAndEmailSignInsFindThePlayerOnANewDeviceAndDirectPlayStartsAGame()
	{
		// An 8-character random tag makes the ids and the email address unique to this run.
		string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
		string fb = Environment.GetEnvironmentVariable("GAME_FB_ID"), google = Environment.GetEnvironmentVariable("GAME_GOOGLE_ID");
		Environment.SetEnvironmentVariable("GAME_FB_ID", "fb" + tag);
		Environment.SetEnvironmentVariable("GAME_GOOGLE_ID", "g" + tag);
		string[] email = { "tap Home ScreenLoginMail", "type LoginMail.email " + tag + "@mail.test", "type LoginMail.password pw", "tap LoginMail Continue" };
		try
		{
			Start();
			int id = God.Perfil.Id;
			Do("tap Idiomas onAccept");
			TextWriter stderr = Console.Error;
			StringWriter errors = new StringWriter();
			// Standard error is captured during the Facebook sign-in so that any exception written
			// there fails the test.
			Console.SetError(errors);
			try { Assert.Contains("Facebook login-ok", AdsTests.Printed(() => Do("tap Home ButtonFacebook"))); }
			finally { Console.SetError(stderr); }
			Assert.DoesNotContain("Exception", errors.ToString());
			Do("tap Home ButtonGoogle");
			Do(email);
			Assert.Contains("screen: Home", Show());
			Assert.True(God.ui.home.multiPanel.activeSelf);

			foreach (string signIn in new[] { "tap Home ButtonFacebook", "tap Home ButtonGoogle" })
			{
				// Each Start without a folder makes a new device with another player id, and the
				// sign-in then switches to the first player's id.
				Start();
				Assert.NotEqual(id, God.Perfil.Id);
				Do(signIn);
				Assert.Equal(id, God.Perfil.Id);
			}
			Start();
			// A wrong password stays on the login screen; the right password then signs in as the
			// first player.
			Do(email[0], email[1], "type LoginMail.password nope", email[3]);
			Assert.Contains("screen: LoginMail", Show());
			Do(email[2], email[3]);
			Assert.Contains("screen: Home", Show());
			Assert.Equal(id, God.Perfil.Id);

			Do("tap Home ScreenLogin", "tap Login ButtonDirectPlay");
			Assert.Contains("screen: Wheel", Show());
			Assert.Contains("popup: Name", Show());
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_FB_ID", fb);
			Environment.SetEnvironmentVariable("GAME_GOOGLE_ID", google);
		}
	}
}

/*
 * Checks the options screen: the sound and notification toggles, a promo code that pays only once,
 * the Google and Facebook buttons, and that these settings survive a restart. The second test puts
 * a local HTTP proxy between the game and the server. The proxy changes the reward in a promo-code
 * reply but leaves its signature part as it was, and the game is expected to reject that reply.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class OptionsTests : SocialPartTest
{
	public OptionsTests(ServerFixture f) : base(f) { }

	[Fact]
	public void OptionsSoundNotificationsPromoCodeStoreIconAndSignIn()
	{
		string fbId = Facebook("Options Player");
		string device = Start();
		int cash = God.cash.Get();
		Options options = EngineHost.Find<Options>();
		Do("tap Home ScreenOptions");
		Assert.Contains("options/textStore = English (United States)", Show());
		Assert.Contains("options/notif_text = Yes", Show());

		Do("tap Options SoundOff", "tap Options toggleNotifications");
		Assert.False(God.sound.soundEnabled);
		Assert.Contains("options/notif_text = No", Show());

		// The first use of welcome50 adds 50 coins; the same code again is refused as invalid and
		// adds nothing.
		Do("type Options.promo_code welcome50", "tap Options promoCodeButtonClick");
		Assert.Equal(cash + 50, God.cash.Get());
		Do("tap Options promoCodeButtonClick");
		Assert.Contains("confirmation/title = Invalid code", Show());
		Assert.Equal(cash + 50, God.cash.Get());
		Do("tap Confirmation Success");

		// After the first tap the Google button reads Sign in; a second tap plus a two-second wait
		// leaves it reading Sign out.
		Do("tap Options ButtongooglePlus");
		Assert.Contains("gp_button/Text = Sign in with Google", Show());
		Do("tap Options ButtongooglePlus", "wait 2");
		Assert.Contains("gp_button/Text = Sign out of Google", Show());
		Do("tap Options facebookButton");
		// After the Facebook sign-in the button is disabled and the profile holds fbId.
		Assert.False(options.fb_button.interactable);
		Assert.Equal(fbId, God.Perfil.FacebookID);

		// Restarting the same device checks that notifications, sound and the Facebook state were
		// kept.
		Start(device);
		Do("tap Home ScreenOptions");
		options = EngineHost.Find<Options>();
		Assert.Contains("options/notif_text = No", Show());
		Assert.False(God.sound.soundEnabled || options.buttonSoundOff.interactable);
		Assert.False(options.fb_button.interactable);
	}

	[Fact]
	public void PromoCodeReplyWhoseSignatureDoesNotMatchAwardsNothing()
	{
		Start();
		int cash = God.cash.Get();
		string server = Connection.precioUrl;
		// Listening on port 0 and reading back the assigned port finds a free port for the proxy.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		HttpListener proxy = new HttpListener();
		proxy.Prefixes.Add(url);
		proxy.Start();
		// Passes every request on to the server and raises the reward in a signed promo-code reply.
		Task.Run(() => {
			using (HttpClient http = new HttpClient())
				while (proxy.IsListening)
				{
					HttpListenerContext c = proxy.GetContext();
					string body = new StreamReader(c.Request.InputStream).ReadToEnd();
					// The request body is forwarded as a form post to the same path on the real
					// server, and its reply is read back.
					string reply = http.PostAsync(server + c.Request.Url.AbsolutePath.Substring(1), new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
					// A reply with three '#'-separated parts has its middle part base64-decoded,
					// coins1 replaced by coins3, and re-encoded; the outer parts are kept as they
					// were.
					string[] parts = reply.Split('#');
					if (parts.Length == 3)
						reply = parts[0] + "#" + Convert.ToBase64String(Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(Convert.FromBase64String(parts[1])).Replace("coins1", "coins3"))) + "#" + parts[2];
					byte[] bytes = Encoding.UTF8.GetBytes(reply);
					c.Response.OutputStream.Write(bytes, 0, bytes.Length);
					c.Response.Close();
				}
		});
		// The finally restores the server address and stops the proxy even if a command throws.
		Connection.precioUrl = url;
		try
		{
			Do("tap Home ScreenOptions", "type Options.promo_code WELCOME50", "tap Options promoCodeButtonClick");
		}
		finally
		{
			Connection.precioUrl = server;
			proxy.Stop();
		}
		Assert.Contains("confirmation/title = Invalid code", Show());
		Assert.Equal(cash, God.cash.Get());
	}
}

/*
 * Checks that Escape closes one layer at a time. On Home it opens a Confirmation popup that a
 * second Escape dismisses, and over Friends it closes the single chat before the screen.
 * Confirming the Home popup requests a quit.
 */
using UnityEngine;
using Xunit;

public class BackKeyTests : GameTest
{
	public BackKeyTests(ServerFixture f) : base(f) { }

	[Fact]
	public void BackClosesThePopupThenTheSingleChatThenTheScreenAndOnHomeAsksToQuit()
	{
		Start();
		Start();
		Do("tap Idiomas onAccept", "key Escape");
		Assert.Contains("popup: Confirmation", Show());
		Do("wait 1", "key Escape");
		Assert.Contains("screen: Home", Show());
		Assert.Contains("popup: none", Show());

		Do("tap Home ScreenFriends");
		// Setting the search text and applying it lists a friend box with a chat button.
		God.ui.friends.cajaBusqueda.text = "Player";
		Do("tap Friends cajaBusquedaChange", "wait 2", "click God/uiController/friends/container/boxFriends(Clone)/buttonChat");
		Assert.True(God.ui.singleChat.gameObject.activeSelf);
		Do("key Escape");
		Assert.False(God.ui.singleChat.gameObject.activeSelf);
		Assert.Contains("screen: Friends", Show());
		Do("wait 1", "key Escape");
		Assert.Contains("screen: Home", Show());

		Do("wait 1", "key Escape", "tap Confirmation Success");
		Assert.True(EngineHost.QuitRequested);
	}
}

using UnityEngine;
using Xunit;

public class LanguageTests : GameTest
{
	public LanguageTests(ServerFixture f) : base(f) { }

	const string Row = "God/popupsController/idiomas/content/boxIdiomaPrefab(Clone)", Lives = "God/uiController/home/timeLifes";

	[Fact]
	public void ChoosingSpanishInTheLanguagePopupSwitchesLiteralsAndStoreForGood()
	{
		string device = Start();
		Assert.Contains("popup: Idiomas", Show());
		Assert.Equal("Español (España)", TextAt(Row + "/nombre"));
		Assert.Equal("Full", TextAt(Lives));

		Do("click " + Row, "tap Idiomas onAccept", "wait 2");
		Assert.Equal("Llenas", TextAt(Lives));
		Assert.Equal("es", God.storeActual.id);

		Start(device);
		Assert.Contains("popup: none", Show());
		Assert.Equal("Llenas", TextAt(Lives));
		Assert.Equal("es", God.storeActual.id);
	}
}

/*
 * Buys the third coin tier from the store. While billing reports the purchase as pending, the coin
 * count must not change. Once SetPurchaseResult marks it complete and time passes, both coin
 * labels show the old total plus the tier's configured amount, and a restart keeps that total.
 */
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
	public StoreTests(ServerFixture f) : base(f) { }

	[Fact]
	public void StorePurchaseStaysPendingUnpaidAndAwardsTheTierOnceCompleted()
	{
		string device = Start();
		int coins = God.cash.Get();
		string sku = God.inapps.getProductByID(InAppsPrecio.in_apps_tier_3).name_id;
		Do("tap Idiomas onAccept", "tap Home ShowStore");
		// Expects a dollar sign, digits, a point and two decimals.
		Assert.Matches(@"^\$\d+\.\d\d$", TextAt("God/popupsController/store/tierPrices/2"));
		// The printed SKU ties purchaseButton 2 to tier 3.
		Assert.Contains("[billing] purchase " + sku + " pending", AdsTests.Printed(() => Do("tap Store purchaseButton 2", "wait 3")));
		Assert.Equal(coins, God.cash.Get());
		Assert.Equal(Utils.formatNumber(coins), TextAt("God/popupsController/store/coinNumber"));

		EngineHost.SetPurchaseResult(sku, InAppAndroid.STATE_COMPLETE_OK);
		// Gives the game time to see the completed state.
		Do("wait 20");
		string total = Utils.formatNumber(coins + God.config.in_apps_tier_3);
		Assert.Equal(total, TextAt("God/popupsController/store/coinNumber"));
		Assert.Equal(total, TextAt("God/uiController/home/numCash"));

		Start(device);
		Assert.Equal(total, TextAt("God/uiController/home/numCash"));
	}
}

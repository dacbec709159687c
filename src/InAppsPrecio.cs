/*
 * Registers the game's store products with the InAppAndroid base at startup and turns purchase
 * callbacks into in-game rewards. The base class reports prices, purchases, restores,
 * cancellations and errors through the overridden event methods; completed purchases and restores
 * both go to AwardProduct. AwardProduct raises a stored purchase level, then grants coins, a
 * permanent lives perk or a lives refill depending on the product id, plays a sound and reports to
 * Tracker. Price updates are relayed to UI listeners through a static event.
 */
using UnityEngine;
using System.Collections.Generic;

public class InAppsPrecio : InAppAndroid
{
    /// <summary>
    /// Product ids, passed as the first InAppProduct argument and matched in AwardProduct; tiers 1
    /// to 6 are coin packs.
    /// </summary>
    public const int in_apps_tier_1 = 0;
    public const int in_apps_tier_2 = 1;
    public const int in_apps_tier_3 = 2;
    public const int in_apps_tier_4 = 3;
    public const int in_apps_tier_5 = 4;
    public const int in_apps_tier_6 = 5;
    public const int in_apps_vidas = 6;
    public const int in_apps_refill = 7;

    // Events
    #region Events
    public static event System.Action eventPricesShoulUpdate;
    #endregion

    // Use this for initialization
    void Awake()
    {
        // Built in Awake, which Unity runs before any Start in the same scene, so the catalogue is
        // registered before Start-time code uses it.
        List<InAppBase.InAppProduct> products = new List<InAppBase.InAppProduct>();

        // Each entry gives id, store product id, a text, a flag, a purchase level and a price; the
        // purchase level rises from 1 to 8 in list order.
        products.Add(new InAppBase.InAppProduct(in_apps_tier_1, "com.melrotia.pricemadness.in_apps_tier_1", "...", false, 1, 0.99f));
        products.Add(new InAppBase.InAppProduct(in_apps_tier_2, "com.melrotia.pricemadness.in_apps_tier_2", "...", false, 2, 2.99f));
        products.Add(new InAppBase.InAppProduct(in_apps_tier_3, "com.melrotia.pricemadness.in_apps_tier_3", "...", false, 3, 9.99f));
        products.Add(new InAppBase.InAppProduct(in_apps_tier_4, "com.melrotia.pricemadness.in_apps_tier_4", "...", false, 4, 19.99f));
        products.Add(new InAppBase.InAppProduct(in_apps_tier_5, "com.melrotia.pricemadness.in_apps_tier_5", "...", false, 5, 39.99f));
        products.Add(new InAppBase.InAppProduct(in_apps_tier_6, "com.melrotia.pricemadness.in_apps_tier_6", "...", false, 6, 79.99f));
        // Only the lives product passes true for the flag.
        products.Add(new InAppBase.InAppProduct(in_apps_vidas, "com.melrotia.pricemadness.in_apps_vidas", "...", true, 7, 2.99f));
        products.Add(new InAppBase.InAppProduct(in_apps_refill, "com.melrotia.pricemadness.in_apps_refill", "...", false, 8, 0.99f));

        base.Init(products);
    }


    #region Award products
    public void AwardProduct(InAppBase.InAppProduct product)
    {
        // Purchase levels add up across purchases; for example a stored 3 plus tier 4's level 4
        // saves 7.
        int purchase_level = PlayerPrefsEncrypted.GetInt("userpurchaselevel", 0);
        purchase_level = purchase_level + product.purchase_level;
        PlayerPrefsEncrypted.SetInt("userpurchaselevel", purchase_level);
        PlayerPrefs.Save();

        Debug.Log("AwardProduct: " + product.name_id);

        // Tracker receives the coin amount for coin packs and stays 1 for the lives and refill
        // products.
        int aux = 1;

        if (product.id == in_apps_tier_1) {
            God.cash.awardCash(God.config.in_apps_tier_1);
            God.popups.store.particleCoins();
            aux = God.config.in_apps_tier_1;
        }
        else if (product.id == in_apps_tier_2) {
            God.cash.awardCash(God.config.in_apps_tier_2);
            God.popups.store.particleCoins();
            aux = God.config.in_apps_tier_2;
        }
        else if (product.id == in_apps_tier_3) {
            God.cash.awardCash(God.config.in_apps_tier_3);
            God.popups.store.particleCoins();
            aux = God.config.in_apps_tier_3;
        }
        else if (product.id == in_apps_tier_4) {
            God.cash.awardCash(God.config.in_apps_tier_4);
            God.popups.store.particleCoins();
            aux = God.config.in_apps_tier_4;
        }
        else if (product.id == in_apps_tier_5) {
            God.cash.awardCash(God.config.in_apps_tier_5);
            God.popups.store.particleCoins();
            aux = God.config.in_apps_tier_5;
        }
        else if (product.id == in_apps_tier_6) {
            God.cash.awardCash(God.config.in_apps_tier_6);
            God.popups.store.particleCoins();
            aux = God.config.in_apps_tier_6;
        }
        else if (product.id == in_apps_vidas) {
            // Marks the permanent lives perk on the local profile, saves it, then tells the
            // server; the server reply is only logged.
            God.Perfil.Longlife = 1;
            God.SaveLocalPerfil();

            Dictionary<string, string> postData = new Dictionary<string, string>();
            postData.Add("acc", "longlife");

            God.connection.postUrl(Connection.precioUrl + "set.php", postData, (string text, bool success) => {
                Debug.Log(success + " :" + text);
            });
        }
        else if (product.id == in_apps_refill) {
            God.lifes.replenish();
        }

        // Played for every product, including ones that award no coins.
        God.sound.playSound("dar_monedas");

        Tracker.trackIAPs("AwardProduct", product.name_id, aux);
    }
    #endregion Award products


    #region InAppCore related functions
    protected override void eventPricesRetrieved()
    {
        Debug.Log("PricesRetrievedHandler");
        // The null check is needed because invoking an event with no subscribers would throw.
        if (InAppsPrecio.eventPricesShoulUpdate != null) {
            InAppsPrecio.eventPricesShoulUpdate();
        }
    }

    protected override void eventPurchaseCompleted(InAppBase.InAppProduct product)
    {
        // Null products are ignored, so nothing is awarded or tracked.
        if (product == null) {
            return;
        }

        Debug.Log("PurchaseCompletedHandler for product " + product.name_id);

        this.AwardProduct(product);
        Tracker.trackIAPs("purchase complete", product.name_id, 1);
    }

    protected override void eventRestoreCompleted(InAppBase.InAppProduct product)
    {
        if (product == null) {
            return;
        }

        Debug.Log("PurchaseCompletedHandler for product " + product.name_id);

        // Restored purchases are awarded the same way as new ones, so coin packs grant coins again
        // on restore.
        this.AwardProduct(product);
        Tracker.trackIAPs("restore complete", product.name_id, 1);
    }

    protected override void eventPurchaseCancelled(InAppBase.InAppProduct prod)
    {
        if (prod == null) {
            return;
        }
        // Hides the loading overlay shown during the purchase.
        God.ui.uiActual.LoadingOut();
        Tracker.trackIAPs("purchase complete", prod.name_id, 1);
    }

    protected override void eventPurchaseError(InAppBase.InAppProduct prod)
    {
        if (prod == null) {
            return;
        }
        God.ui.uiActual.LoadingOut();
        // Tracked with a count of 0.
        Tracker.trackIAPs("purchase error", prod.name_id, 0);
    }
    #endregion
}

/*
 * Store popup that sells seven in-app products. UpdateData fetches products 0 to 6 into
 * productsBalls in the same order as the tierRewards and tierPrices slots. It refreshes the
 * avatar, name and coin count, rolling the coins up when they grew since the last refresh. PopupIn
 * runs UpdateData before showing, so purchaseButton has products to look up.
 */
using UnityEngine;
using UnityEngine.UI;

public class Store : PopupBase
{
    public Image avatar;
    public Text userName;
    public Text coinNumber;
    public Text[] tierRewards;
    public Text[] tierPrices;
    public GameObject particleCoin;
    /// <summary>
    /// Filled by UpdateData. purchaseButton reads it, so it stays null until the popup has been
    /// opened once.
    /// </summary>
    InAppBase.InAppProduct[] productsBalls;
    /// <summary>
    /// Coin count at the last refresh. It starts at -1 so the first refresh sets the text without
    /// rolling.
    /// </summary>
    int prevMoney = -1;

    void Start()
    {
    }

    public void UpdateData()
    {
        productsBalls = new InAppBase.InAppProduct[7];
        productsBalls[0] = God.inapps.getProductByID(0);
        productsBalls[1] = God.inapps.getProductByID(1);
        productsBalls[2] = God.inapps.getProductByID(2);
        productsBalls[3] = God.inapps.getProductByID(3);
        productsBalls[4] = God.inapps.getProductByID(4);
        productsBalls[5] = God.inapps.getProductByID(5);
        productsBalls[6] = God.inapps.getProductByID(6);

        if (God.Perfil != null && God.Perfil.ProfileImage != null)
        {
            // Builds a sprite over the whole profile texture, with its pivot at the bottom-left
            // and 128 pixels per unit.
            Sprite perfilImage = Sprite.Create(God.Perfil.ProfileImage, new Rect(0.0f, 0.0f, God.Perfil.ProfileImage.width, God.Perfil.ProfileImage.height), new Vector2(0, 0), 128);
            if (avatar != null)
            {
                avatar.sprite = perfilImage;
            }   
    		
            userName.text = God.Perfil.Name;
        }
        // Example: prevMoney 100 and cash 150 rolls 100 to 150 over 0.7 s. A drop or an equal
        // amount sets the text directly.
        if (prevMoney >= 0 && prevMoney < God.cash.Get())
        {
            God.ui.AddRollerCounter(coinNumber, prevMoney, God.cash.Get(), 0.7f);
            prevMoney = God.cash.Get();
        }
        else
        {
            
            coinNumber.text = Utils.formatNumber(God.cash.Get());

            prevMoney = God.cash.Get();
        }


        tierRewards[0].text = Utils.formatNumber(God.config.in_apps_tier_1);
        tierRewards[1].text = Utils.formatNumber(God.config.in_apps_tier_2);
        tierRewards[2].text = Utils.formatNumber(God.config.in_apps_tier_3);
        tierRewards[3].text = Utils.formatNumber(God.config.in_apps_tier_4);
        tierRewards[4].text = Utils.formatNumber(God.config.in_apps_tier_5);
        tierRewards[5].text = Utils.formatNumber(God.config.in_apps_tier_6);
        // The seventh slot shows the lives amount instead of a coin tier.
        tierRewards[6].text = Utils.formatNumber(God.config.in_apps_vidas);

        tierPrices[0].text = productsBalls[0].price;
        tierPrices[1].text = productsBalls[1].price;
        tierPrices[2].text = productsBalls[2].price;
        tierPrices[3].text = productsBalls[3].price;
        tierPrices[4].text = productsBalls[4].price;
        tierPrices[5].text = productsBalls[5].price;
        tierPrices[6].text = productsBalls[6].price;
    }


    void DelayScreenFalse()
    {
        this.gameObject.SetActive(false);
        God.popups.popupActual = null;
    }

    public override void PopupIn()
    {
        base.PopupIn();
        UpdateData();

        God.popups.gameObject.SetActive(true);
        this.gameObject.SetActive(true);
        this.GetComponent<Animator>().Play("In");
    }

    public override void PopupOut()
    {
        this.GetComponent<Animator>().Play("Out");
        // Waits 0.1 s after starting Out, then hides and clears popupActual.
        Invoke("DelayScreenFalse", 0.1f);
    }

    public void PopupStore()
    {
        God.popups.OpenPopup(God.popups.store);
    }

    public void DelayParticle()
    {
        particleCoin.SetActive(false);
    }

    public void purchaseButton(int tier)
    {
        
        // tier is the index 0 to 6 into productsBalls.
        God.inapps.RequestPurchase(productsBalls[tier].name_id);
        Tracker.trackStore("Button Buy", productsBalls[tier].name_id, 1);
    }

    public void particleCoins()
    {
        particleCoin.SetActive(true);
        Invoke("DelayParticle", 1f);

    }
    public void Back() 
    {
        God.sound.playSound("close");
        // On the wheel, Back switches to the question-theme popup instead of closing.
        if (God.ui.uiActual is Wheel)
        {
            Debug.Log("asdasdas");
            God.popups.OpenPopup(God.popups.questionTheme);
        }
        else
        {
            this.PopupOut();
        }
    }
}

/*
 * Drives the player profile screen, which has three tabs (stats, achievements and wished
 * products); each tab has a button, a highlight image, a label, an icon and a content box. Reset
 * clears the highlight on all three tabs, then one Show method highlights its own tab. ScreenIn
 * activates the screen, plays the In animation and opens the stats tab through InitStats, which
 * fills the level, XP, answer and match pies, per-category rates and two ranking positions fetched
 * asynchronously. The achievements and wished tabs destroy their rows and rebuild them from
 * prefabs, with alternating row colours. Editing the name field sends the trimmed name to the
 * server and stores it locally only when the request succeeds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


public class Profile : UIBase
{
    /// <summary>
    /// Tab buttons; Reset makes all of them clickable, and the selected tab's Show method disables
    /// its own button so it cannot be pressed again.
    /// </summary>
    public Button buttonStats;
    public Button buttonAchievements;
    public Button buttonDeseados;

    /// <summary>
    /// Highlight backgrounds behind the tab buttons; only the selected tab's background is enabled.
    /// </summary>
    public Image bgButtonStats;
    public Image bgButtonAchievements;
    public Image bgButtonDeseados;

    public Text textStats;
    public Text textAchievements;
    public Text textDeseados;

    /// <summary>
    /// Content boxes of the tabs; each Show method activates one box and deactivates the other two.
    /// </summary>
    public GameObject boxStats;
    public GameObject boxAchievements;
    public GameObject boxDeseados;

    public Image iconStats;
    public Image iconAchievements;
    public Image iconDeseados;

    // The achievement prefab we created
    public GameObject prefabAchivement;
    /// <summary>
    /// Row prefab for the wished list; it must carry an Image and a UIboxDeseado component, since
    /// ShowDeseados reads both from each instance.
    /// </summary>
    public GameObject prefabDeseado;
    public Image uAvatar;
    public InputField uName; 

    public Text goldText;
    /// <summary>
    /// Coin effect shown when an achievement reward is collected and hidden one second later by
    /// apagaParticulas.
    /// </summary>
    public GameObject moneyAnim;


    /// <summary>
    /// Placeholder shown only while the wished list is empty.
    /// </summary>
    public GameObject textDescDeseados;


    [Header("STATS")]
    public Text textLevel;
    public Image sliderXP;
    public Text textXP;

    /// <summary>
    /// Pie images whose fillAmount is the win fraction, in the 0 to 1 range.
    /// </summary>
    public Image quesitoRespostes;
    public Image quesitoPartides;
    public Text textRespostes;
    public Text textPartides;
    public Text numericRespostes;
    public Text numericPartides;
    public Text rankAmi;
    public Text rankGlobal;

	/// <summary>
	/// Each category has a percentage label, coloured red below 50% and green from 50%, plus a
	/// label with its question count.
	/// </summary>
	[Header("CATEGORIES")]
	public Text percentEntre;
	public Text numEntre;
	public Text percentTecno;
	public Text numTecno;
	public Text percentDepts;
	public Text numDepts;
	public Text percentModa;
	public Text numModa;
	public Text percentVehi;
	public Text numVehi;
	public Text percentHogar;
	public Text numHogar;

    public override void Start()
    {
        base.Start();
        // Observa y asigna eventos del control de naming name
        uName.onEndEdit.AddListener(delegate (string inp) {
            Debug.Log("EndEdit:"+uName.text+"  inp:"+inp);
            inp = inp.Trim();
            if (inp != null && inp.Length > 0)
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("acc", "username");
                data.Add("n", inp);
                // The request carries acc=username and n=the trimmed name. The profile name is
                // changed and saved only on success, so a failed request leaves local and server
                // names in step.
                God.connection.postUrl(Connection.precioUrl + "set.php", data,delegate (string text, bool success) {
                    Debug.Log(success + " :" + text);
                    if (success)
                    {
                        God.Perfil.Name = inp;
                        God.SaveLocalPerfil();
                    }
                    // fix de crash al activar teclado
                    mobileIntegration.setImmersiveMode();
                }, 3);
            }
        });

    }

    /// <summary>
    /// Focuses the name field and puts the caret at the end without selecting text (false means
    /// shift is not held), so a button can start editing directly.
    /// </summary>
    public void ButtonEditNamePrepare()
    {
        uName.ActivateInputField();
        uName.Select();
        uName.MoveTextEnd(false);
    }

    /// <summary>
    /// Puts all three tabs back to the unselected look (hidden highlight, clickable button, white
    /// label and icon) and refreshes the gold text. Every Show method calls it first and then
    /// highlights its own tab.
    /// </summary>
    private void Reset()
    {
        // buttons and box stats
        bgButtonStats.enabled = false;
        buttonStats.interactable = true;
        textStats.color = new Color32(0xff,0xff,0xff,0xff);
        iconStats.color = new Color32(0xff, 0xff, 0xff, 0xff);

        // buttons and boxes achievements
        bgButtonAchievements.enabled = false;
        buttonAchievements.interactable = true;
        textAchievements.color = new Color32(0xff, 0xff, 0xff, 0xff);
        iconAchievements.color = new Color32(0xff, 0xff, 0xff, 0xff);

        // buttons and boxes Deseados
        bgButtonDeseados.enabled = false;
        buttonDeseados.interactable = true;
        textDeseados.color = new Color32(0xff, 0xff, 0xff, 0xff);
        iconDeseados.color = new Color32(0xff, 0xff, 0xff, 0xff);

        goldText.text = Utils.formatNumber(God.cash.Get());
    }

    /// <summary>
    /// Hides the whole screen object.
    /// </summary>
    void DelayScreenFalse()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays the In animation from its start (layer 0, normalized time 0) and always opens the
    /// stats tab.
    /// </summary>
    public override void ScreenIn()
    {
        gameObject.SetActive(true);
        if (animator != null)
        {
            animator.Play("In", 0, 0);
        }
        InitStats();
    }

    /// <summary>
    /// The base class takes the finish callback; this override only adds the Out animation.
    /// </summary>
    public override void ScreenOut(Delegate_OnOutFinished _callback)
    {
        base.ScreenOut(_callback);
        if (animator != null)
        {
            animator.Play("Out", 0, 0);
        }
    }

    public void ShowStats()
    {    
        InitStats();
    }

    /// <summary>
    /// Opens the platform achievements view only when the player is logged in to game services;
    /// otherwise the press does nothing.
    /// </summary>
    public void googleButtonPress() {
        if (GameServicesBase.isLoggedGames())
        {
            GameServicesBase.showAchievements();
        }
    }

    /// <summary>
    /// Fills the stats tab. Local data is written at once, while the two ranking labels are filled
    /// later when their server responses arrive.
    /// </summary>
    public void InitStats()
    {
        Reset();
        // The IconAlert sibling of the achievements button shows while any achievement has an
        // unpaid reward.
        buttonAchievements.transform.parent.FindChild("IconAlert").gameObject.SetActive(God.logros.anyUnpaidLogro());

        // Responses are parsed without checking success; if parsing yields null, the label keeps
        // its previous text.
        ServerData.getRanking(1, "friends", 0, delegate (string data, bool success) {
            RankingData r = Utils.GetFromJson<RankingData>(data);
            if (r == null) return;
            rankAmi.text = r.pos.ToString() ;
        });
        ServerData.getRanking(1, "world", 0, delegate (string data, bool success)
        {
            RankingData r = Utils.GetFromJson<RankingData>(data);
            if (r == null) return;
            rankGlobal.text = r.pos.ToString();
        });

        // boxes
        boxStats.gameObject.SetActive(true);
        boxAchievements.gameObject.SetActive(false);
        boxDeseados.gameObject.SetActive(false);

        // buttons
        bgButtonStats.enabled = true;
        buttonStats.interactable = false;
        textStats.color = new Color32(0x00, 0x96, 0xff, 0xff);
        iconStats.color = new Color32(0x00, 0x96, 0xff, 0xff);

        // data
        uName.text = God.Perfil.Name;
        God.connection.loadImage(God.Perfil.Image, uAvatar);
        // Level progress as a whole percentage; for example, XP 30 of a needed 120 gives 25%, and
        // the slider below gets the same ratio as 0.25.
        textXP.text = (100 * God.Perfil.XP / God.Perfil.xpToLevelUp()).ToString()+ "%";
        sliderXP.fillAmount = (float)God.Perfil.XP /(float) God.Perfil.xpToLevelUp();
        textLevel.text = LocaleManager.getLiteral("_level") + " " + God.Perfil.Level.ToString();


        // Defaults to 0 first, so a player with no answers never divides by zero and never shows
        // values left from an earlier call.
        quesitoRespostes.fillAmount = 0;
        textRespostes.text = "0%";
        numericRespostes.text = "0";
        if (God.stats.numRespuestas > 0) {
            quesitoRespostes.fillAmount = God.stats.winRespuestas / God.stats.numRespuestas;
            // The (int) cast truncates rather than rounds, so the label can read one point lower
            // than the pie suggests.
            textRespostes.text = ((int)(God.stats.winRespuestas / God.stats.numRespuestas * 100f)).ToString() +"%";
            numericRespostes.text = God.stats.numRespuestas.ToString();
        }

        quesitoPartides.fillAmount = 0;
        textPartides.text = "0%";
        numericPartides.text = "0";
        if (God.stats.numPartidas > 0)
        {
            quesitoPartides.fillAmount = God.stats.winsPartidas / God.stats.numPartidas;
            textPartides.text = ((int)(God.stats.winsPartidas / God.stats.numPartidas * 100f)).ToString() + "%";
            numericPartides.text = God.stats.numPartidas.ToString();
        }

		//Entretenimiento
		percentEntre.text= "0%";
		numEntre.text = LocaleManager.getLiteral ("_preguntas") + " 0";
		percentEntre.color = new Color32 (254, 0, 0, 255);
		if( God.stats.numEntretenimiento > 0 ){
			percentEntre.text = ((int)(God.stats.winEntretenimiento / God.stats.numEntretenimiento * 100f)).ToString() +"%";
			numEntre.text = LocaleManager.getLiteral ("_preguntas") + " "  + God.stats.numEntretenimiento.ToString();
		}

		if( God.stats.numEntretenimiento > 0 && (God.stats.winEntretenimiento / God.stats.numEntretenimiento * 100f) >= 50) {
			percentEntre.color = new Color32 (36, 193, 51, 255);
		}

		//Tecnologia
		percentTecno.text= "0%";
		numTecno.text = LocaleManager.getLiteral ("_preguntas") + " 0";
		percentTecno.color = new Color32 (254, 0, 0, 255);
		if( God.stats.numTecnologia > 0 ){
			percentTecno.text = ((int)(God.stats.winTecnologia / God.stats.numTecnologia * 100f)).ToString() +"%";
			numTecno.text = LocaleManager.getLiteral ("_preguntas") + " "  + God.stats.numTecnologia.ToString();
		}

		if( God.stats.numTecnologia > 0 && (God.stats.winTecnologia / God.stats.numTecnologia * 100f) >= 50) {
			percentTecno.color = new Color32 (36, 193, 51, 255);
		}

		//Deportes
		percentDepts.text= "0%";
		numDepts.text = LocaleManager.getLiteral ("_preguntas") + " 0";
		percentDepts.color = new Color32 (254, 0, 0, 255);
		if( God.stats.numDeportes > 0 ){
			percentDepts.text = ((int)(God.stats.winDeportes / God.stats.numDeportes * 100f)).ToString() +"%";
			numDepts.text = LocaleManager.getLiteral ("_preguntas") + " "  + God.stats.numDeportes.ToString();
		}

		if( God.stats.numDeportes > 0 && (God.stats.winDeportes / God.stats.numDeportes * 100f) >= 50) {
			percentDepts.color = new Color32 (36, 193, 51, 255);
		}

		//Moda
		percentModa.text= "0%";
		numModa.text = LocaleManager.getLiteral ("_preguntas") + " 0";
		percentModa.color = new Color32 (254, 0, 0, 255);
		if( God.stats.numModa > 0 ){
			percentModa.text = ((int)(God.stats.winModa / God.stats.numModa * 100f)).ToString() +"%";
			numModa.text = LocaleManager.getLiteral ("_preguntas") + " "  + God.stats.numModa.ToString();
		}

		if( God.stats.numModa > 0 && (God.stats.winModa / God.stats.numModa * 100f) >= 50) {
			percentModa.color = new Color32 (36, 193, 51, 255);
		}

		//Vehiculos
		percentVehi.text= "0%";
		numVehi.text = LocaleManager.getLiteral ("_preguntas") + " 0";
		percentVehi.color = new Color32 (254, 0, 0, 255);
		if( God.stats.numVehiculos > 0 ){
			percentVehi.text = ((int)(God.stats.winVehiculos / God.stats.numVehiculos * 100f)).ToString() +"%";
			numVehi.text = LocaleManager.getLiteral ("_preguntas") + " "  + God.stats.numVehiculos.ToString();
		}

		if( God.stats.numVehiculos > 0 && (God.stats.winVehiculos / God.stats.numVehiculos * 100f) >= 50) {
			percentVehi.color = new Color32 (36, 193, 51, 255);
		}

		//Hogar
		percentHogar.text= "0%";
		numHogar.text = LocaleManager.getLiteral ("_preguntas") + " 0";
		percentHogar.color = new Color32 (254, 0, 0, 255);
		if( God.stats.numHogar > 0 ){
			percentHogar.text = ((int)(God.stats.winHogar / God.stats.numHogar * 100f)).ToString() +"%";
			numHogar.text = LocaleManager.getLiteral ("_preguntas") + " "  + God.stats.numHogar.ToString();
		}

		if( God.stats.numHogar > 0 && (God.stats.winHogar / God.stats.numHogar * 100f) >= 50) {
			percentHogar.color = new Color32 (36, 193, 51, 255);
		}
    }




    /// <summary>
    /// Highlights the achievements tab and rebuilds its rows from God.logros.logros. When that
    /// collection is empty, the box content is not touched.
    /// </summary>
    public void ShowAchievement()
    {
        Reset();

        boxStats.gameObject.SetActive(false);
        boxAchievements.gameObject.SetActive(true);
        boxDeseados.gameObject.SetActive(false);

        bgButtonAchievements.enabled = true;
        buttonAchievements.interactable = false;
        textAchievements.color = new Color32(0x00, 0x96, 0xff, 0xff);
        iconAchievements.color = new Color32(0x00, 0x96, 0xff, 0xff);

        // Add Achivement items 
        if (God.logros.logros.Count > 0)
        {
            Transform content = boxAchievements.transform.FindChild("Content");

            //Destroy old logros
            IEnumerator children = content.GetEnumerator();
            int i = 0;
            while (children.MoveNext())
            {
                Transform child = (Transform)children.Current;
                Destroy(child.gameObject);
            }
            // The running index gives each row its position, which FillLogro uses for alternating
            // backgrounds.
            foreach (Logro value in God.logros.logros.Values)
            {
                FillLogro(value, i);
                i++;
            }
        }
    }

    /// <summary>
    /// Builds one achievement row under the Content child. The index j chooses white for even rows
    /// and light grey for odd rows.
    /// </summary>
    public void FillLogro(Logro logro, int j)
    {
        Transform content = boxAchievements.transform.FindChild("Content");

        GameObject item = (GameObject)Instantiate(prefabAchivement);
        item.GetComponent<Image>().color = (j % 2 == 0) ? new Color32(0xff, 0xff, 0xff, 0xff) : new Color32(0xe9, 0xe9, 0xe9, 0xff);
        item.transform.SetParent(content, false);

        // The values come from the current tier, logro.active. When active is past the end of a
        // list, the last entry is used, so a finished achievement keeps showing its final tier.
        int tier = (logro.active < logro.tier.Count ? logro.tier[logro.active] : logro.tier[logro.tier.Count - 1]);
        string img = (logro.active < logro.imgs.Count ? logro.imgs[logro.active] : logro.imgs[logro.imgs.Count - 1]);
        bool done = (logro.active < logro.dones.Count ? logro.dones[logro.active] : logro.dones[logro.dones.Count - 1]);
        bool paid = (logro.active < logro.paids.Count ? logro.paids[logro.active] : logro.paids[logro.paids.Count - 1]);
        int reward = (logro.active < logro.rewards.Count ? logro.rewards[logro.active] : logro.rewards[logro.rewards.Count - 1]);

        // update values
        item.transform.FindChild("TitleAchievement").GetComponent<Text>().text = LocaleManager.getLiteral("title_logro_" + logro.id, "n", "" + tier);
    	item.transform.FindChild("TextDescription").GetComponent<Text>().text = LocaleManager.getLiteral("desc_logro_" + logro.id, "n", "" + tier);
    	item.transform.FindChild("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>(img);

        // BackgroundSlidebar
        if(tier == 0) {
            item.transform.FindChild("BackgroundSlidebar").gameObject.SetActive(false);
        } else {
            item.transform.FindChild("BackgroundSlidebar").FindChild("Slidebar").GetComponent<Image>().fillAmount = (float)Mathf.Min(logro.Count, tier) / (float)tier;
            item.transform.FindChild("BackgroundSlidebar").FindChild("Text").GetComponent<Text>().text = Mathf.Min(logro.Count, tier) + " / " + tier;
        }

        // BoxStars
        Transform boxStars = item.transform.FindChild("BoxStars");
        // Star count, from 0 to 5. A single-tier achievement gets 5 stars as soon as its count is
        // above 0. With several tiers, completed tiers are scaled to 5 and one star is added when
        // the current target is met. For example, 4 tiers with active 1 and paid gives 2 done,
        // 2/4*5 = 2.5, truncated to 2; reaching the target gives 3.
        int stars = 0;
        if (logro.tier.Count == 1) {
            if(logro.Count > 0) {
                stars = 5;
            }
        } else if (logro.tier.Count > 1) {
            int tiersDone = (paid ? logro.active + 1 : logro.active);
            stars = (int) ((float)(tiersDone) / (float)(logro.tier.Count) * 5f);
            if(logro.Count >= tier) {
                stars++;
            }
            stars = Mathf.Min(stars, 5);
        }
        // Turns on ActiveStar1 through ActiveStarN; the star objects are looked up by that exact
        // name.
        for (int i = 1; i <= stars; i++) {
            boxStars.FindChild("ActiveStar" + i).gameObject.SetActive(true);
        }

    	// ButtonReward
        item.transform.FindChild("ButtonReward").FindChild("TextCoins").GetComponent<Text>().text = reward.ToString();
		// The reward can be claimed only when the tier is done and not yet paid; in every other
		// case the button is disabled.
		if(!done || paid) {
            item.transform.FindChild("ButtonReward").GetComponent<Button>().interactable = false;
        } else {
            item.transform.FindChild("ButtonReward").GetComponent<Button>().interactable = true;
			// Each row comes from a fresh prefab instance, so this listener is added once per row.
			item.transform.FindChild("ButtonReward").GetComponent<Button>().onClick.AddListener(() => {
                // Collects the reward, then rebuilds the list, which destroys this row. It also
                // updates the alert icons here and in the header, and the gold text.
                God.logros.CobrarLogro(logro.id);
                moneyAnim.SetActive(true);
                // Invoke finds the method by its name string, so renaming apagaParticulas stops
                // the coin effect from hiding.
                Invoke("apagaParticulas", 1.0f);
				ShowAchievement();
				buttonAchievements.transform.parent.FindChild("IconAlert").gameObject.SetActive(God.logros.anyUnpaidLogro());
				God.ui.header.profile.transform.FindChild("IconAlert").gameObject.SetActive(God.logros.anyUnpaidLogro());
				goldText.text = Utils.formatNumber(God.cash.Get());
            });
        }
        goldText.text = Utils.formatNumber(God.cash.Get());
    }

    /// <summary>
    /// Highlights the wished tab and rebuilds its rows from God.desiredProducts. Each row gets the
    /// alternating background, and UIboxDeseado.Init fills its content.
    /// </summary>
    public void ShowDeseados()
    {
        Reset();

        boxStats.gameObject.SetActive(false);
        boxAchievements.gameObject.SetActive(false);
        boxDeseados.gameObject.SetActive(true);

        bgButtonDeseados.enabled = true;
        buttonDeseados.interactable = false;
        textDeseados.color = new Color32(0x00, 0x96, 0xff, 0xff);
        iconDeseados.color = new Color32(0x00, 0x96, 0xff, 0xff);

        // Add Deseados items 
        if (God.desiredProducts.Count > 0)
        {
            textDescDeseados.SetActive(false);
            Transform content = boxDeseados.transform.FindChild("Content");

            //Destroy old items
            IEnumerator children = content.GetEnumerator();

            while (children.MoveNext())
            {
                Transform child = (Transform)children.Current;
                Destroy(child.gameObject);
            }
            int i = 0;
            foreach (DesiredProduct value in God.desiredProducts)
            {
                GameObject item = (GameObject)Instantiate(prefabDeseado);
                item.GetComponent<Image>().color = (i % 2 == 0) ? new Color32(0xff, 0xff, 0xff, 0xff) : new Color32(0xe9, 0xe9, 0xe9, 0xff);
                item.transform.SetParent(content, false);
                item.GetComponent<UIboxDeseado>().Init(value);
                i++;
            }
        }else{
            // With an empty list, the placeholder text is shown and any rows from an earlier visit
            // are removed.
            textDescDeseados.SetActive(true);         
            foreach (Transform child in boxDeseados.transform.FindChild("Content")) Destroy(child.gameObject);
        }
    }

	/// <summary>
	/// Called through Invoke one second after a reward is collected.
	/// </summary>
	void apagaParticulas(){
		moneyAnim.SetActive (false);
	}
}

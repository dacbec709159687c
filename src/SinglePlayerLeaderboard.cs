/*
 * Shows the single-player ranking one page at a time, with the player's own row below it.
 * pagActual is the page index and maxResults the page size. Each page change clears the list and
 * posts n and p to ranking_single.php. The response fills alternating-colour rows and the player's
 * own medal, position and score. It also decides whether the previous and next buttons are
 * enabled. The player's score is also sent to the platform game-services leaderboard on each load.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class SinglePlayerLeaderboard : UIBase {
	public GameObject content;
	public GameObject prefabLeader;

	public Image[] myMedals;
	public Text myPosition;
	public Image myImage;
	public Text myLevel;
	public Text myName;
	public Text myScore;
    
	public Button butPrev;
	public Button butNext;

    /// <summary>
    /// Zero-based page index. The page label shows it plus one.
    /// </summary>
    int pagActual = 0;
    int maxResults = 10;

	public GameObject btnGoogle;
	public GameObject btnGameCenter;
	public Text textNumPag;
	

	public override void buttonBack()
	{
		// Returns to the wheel when it opened this screen, otherwise goes home.
		if (God.ui.previousUI is Wheel) {
            
			ScreenWheel ();
		}else{
			ScreenHome(true);
		}
	}

	void DelayScreenFalse() {

		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Always shows the Google button and hides the Game Center one, whatever the platform.
	/// </summary>
	private void Reset(){
		btnGoogle.SetActive (true);
		btnGameCenter.SetActive (false);

	}

	public void initData () {

		Reset();
        FillRanking(maxResults);
    }

    public void OnNextButton()
    {
        
        // No upper bound here. butNext is disabled when the last page came back short.
        pagActual++;
        
        FillRanking(maxResults);
    }

    public void OnPrevButton()
    {
        
        pagActual--;
        // Clamped so a press on page 0 reloads page 0.
        if (pagActual < 0)
        {
            pagActual = 0;
        }
        
        FillRanking(maxResults);
    }

	public override void ScreenIn() {
		this.gameObject.SetActive (true);
		GetComponent<Animator> ().Play ("In");
		initData ();
	}

	public override void ScreenOut(Delegate_OnOutFinished _callback)
	{
		base.ScreenOut(_callback);
		this.GetComponent<Animator> ().Play ("Out");

	}

	public void onClickGoogle()
	{
		// When the player is not signed in, the first tap only signs in. A later tap opens the
		// leaderboard.
		if(!GameServicesBase.isLoggedGames())
		{
			GameServicesBase.signInGames();
		}
		else
		{
			GameServicesBase.showLeaderBoard(GameServicesPrice.SINGLE_LEADERBOARD_ID);
		}
	}

    /////////////////////////////////////////
    /// RANKINGS
    ////////////////////////////////////////

    void FillRanking(int n)
    {
        textNumPag.text= ( pagActual + 1 ).ToString ();
        LoadingIn ();
	    
		List<GameObject> listToFill = new List<GameObject>();
		
		foreach (Transform child in content.transform)
		{
			// Destroy is deferred to the end of the frame, which happens before the async response
			// adds new rows.
			GameObject.Destroy(child.gameObject);
		}
		 
	    
	    Dictionary<string, string> dic = new Dictionary<string, string>();
            
        dic.Add("n", n.ToString());


	    
        // Sends the page index as is, so page 0 is the first page.
        dic.Add("p", pagActual.ToString());

        
        
        
        God.connection.postUrl(Connection.precioUrl + "ranking_single.php", dic, delegate(string data, bool success)
        {
            RankingData rankingData = Utils.GetFromJson<RankingData>(data);
			// Also covers unparsable responses. The loading overlay is hidden and the old rows
			// stay cleared.
			if(rankingData==null)
			{
				LoadingOut ();
				return;
			}
            // Flips after each row, so rows alternate white and light grey, starting with white.
            bool isWhite = true;

            foreach (UserRanking range in rankingData.ranking)
            {

                GameObject goLeader = GameObject.Instantiate(prefabLeader) as GameObject;
                
                goLeader.GetComponent<Image>().color = isWhite ? new Color32(255, 255, 255, 255) : new Color32(233, 233, 233, 255);
                goLeader.transform.FindChild("Marco").GetComponent<Image>().color = isWhite ? new Color32(255, 255, 255, 255) : new Color32(233, 233, 233, 255);

                goLeader.transform.SetParent(content.transform, false);
                listToFill.Add(goLeader);

                Text textName = goLeader.transform.FindChild("TextName").GetComponent<Text>();
                Text textPoints = goLeader.transform.FindChild("TextPoints").GetComponent<Text>();
                Text textPos = goLeader.transform.FindChild("BoxNum/Text").GetComponent<Text>();
                Text textNivel = goLeader.transform.FindChild("Level/Text").GetComponent<Text>();

                Image imgAvatar = goLeader.transform.FindChild("MaskAvatar/Icon").GetComponent<Image>();
                
                GameObject goGoldMedal = goLeader.transform.FindChild("BoxNum/IconOro").gameObject;
                GameObject goPlataMedal = goLeader.transform.FindChild("BoxNum/IconPlata").gameObject;
                GameObject goBronceMedal = goLeader.transform.FindChild("BoxNum/IconBronce").gameObject;


                // Positions 1 to 3 show a medal instead of a number. A position of 0 or below also
                // lands here but matches no case, so the prefab's medal states stay as they are.
                if (range.RankingPosition <= 3)
                {
                    textPos.text = "";
                    if (range.RankingPosition == 1)
                    {
                        goGoldMedal.SetActive(true);
                        goPlataMedal.SetActive(false);
                        goBronceMedal.SetActive(false);
                    }
                    else if (range.RankingPosition == 2)
                    {
                        goGoldMedal.SetActive(false);
                        goPlataMedal.SetActive(true);
                        goBronceMedal.SetActive(false);

                    }
                    else if (range.RankingPosition == 3)
                    {
                        goGoldMedal.SetActive(false);
                        goPlataMedal.SetActive(false);
                        goBronceMedal.SetActive(true);
                    }

                }
                else
                {
                    textPos.text = Utils.formatNumber(range.RankingPosition);
                    goGoldMedal.SetActive(false);
                    goPlataMedal.SetActive(false);
                    goBronceMedal.SetActive(false);
                }
                
                textName.text = range.Name;
                textPoints.text = Utils.formatNumber(range.Result);
                textNivel.text = range.Level.ToString();

                God.connection.loadImage(range.Image, imgAvatar);

                isWhite = !isWhite;
            }

			// At most one medal shows, and the numeric position is visible only above 3.
			myMedals[0].gameObject.SetActive (rankingData.pos==1);
			myMedals[1].gameObject.SetActive (rankingData.pos==2);
			myMedals[2].gameObject.SetActive (rankingData.pos==3);
			myPosition.gameObject.SetActive(rankingData.pos>3);
			myPosition.text = ""+rankingData.pos;
			God.connection.loadImage (God.Perfil.Image, myImage);
			myLevel.text = God.Perfil.Level + "";
			myName.text = God.Perfil.Name;
			myScore.text = Utils.formatNumber( rankingData.score );
			GameServicesBase.sendScore((int)rankingData.score , GameServicesPrice.SINGLE_LEADERBOARD_ID);
            // Moves the list back to world y 0 so the new page is seen from its top.
            ResetListPos(content);
            
            if (pagActual == 0)
            {
                butPrev.interactable = false;
            }
            else
            {
                butPrev.interactable = true;
            }

            // Example with n 10: a page of 10 rows enables next, while 7 rows marks the last page
            // and disables it.
            if (rankingData.ranking.Count < n)
            {
                butNext.interactable = false;
            }
            else
            {
                butNext.interactable = true;
            }
            
			LoadingOut ();


        },3);

        
    }

	public void OnButtonGameCenterClicked()
	{
		if(!GameServicesBase.isLoggedGames())
		{
			GameServicesBase.signInGames();
			
		}
		else
		{
			GameServicesBase.showLeaderBoard(GameServicesPrice.SINGLE_LEADERBOARD_ID);
		}

	}
}

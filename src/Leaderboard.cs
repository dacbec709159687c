/*
 * Shows a paged player ranking with three tabs (friends, country, world), each with its own panel
 * and content container. Each tab's init method resets all tab buttons, highlights its own tab and
 * calls FillRanking with its rank key. FillRanking clears the old rows and asks ServerData for one
 * page; its callback builds a row per user, fills the player's own summary and sets the paging
 * buttons. The paging buttons and FillRanking share pagActual and rankActual, so a page change
 * reloads the same tab and a tab change starts again at page 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Leaderboard : UIBase {

	public GameObject contentFriends;
	public GameObject contentGlobal;
	public GameObject contentCountry;
	public GameObject friendsScreen;
	public GameObject globalScreen;
	public GameObject countryScreen;
	public GameObject prefabLeader;
	public Button buttonFriends;
	public Button buttonGlobal;
	public Button buttonCountry;
	public Image bgButtonFriends;
	public Image bgButtonGlobal;
	public Image bgButtonCountry;
	public Text textFriends;
	public Text textGlobal;
	public Text textCountry;
	public Image[] myMedals;
	public Text myPosition;
	public Image myImage;
	public Text myLevel;
	public Text myName;
	public Text myScore;
	
	public Button butPrev;
	public Button butNext;
	public Text textNumPag;
	private int pagActual;
	/// <summary>
	/// Empty whenever the screen opens, so its first FillRanking always counts as a change of tab
	/// and starts on page 0.
	/// </summary>
	private string rankActual = "";

	/// <summary>
	/// Page size for every request. A reply with fewer rows than this disables the next button.
	/// </summary>
	int maxResults = 10;
	
	/// <summary>
	/// Increments with no upper bound; the callback disables butNext once a page comes back short.
	/// </summary>
	public void OnNextButton()
	{
		pagActual ++;
		FillRanking (this.maxResults, this.rankActual);
	}
	
	public void OnPrevButton()
	{
		// Clamped at 0, so pressing back on the first page reloads page 0 (0 becomes -1, then 0).
		pagActual--;
		if (pagActual < 0) {
			pagActual = 0;
		}
		FillRanking (this.maxResults,this.rankActual);
	}
	
	public override void buttonBack() {
		ScreenProfile();
		
	}
	
	private void DelayScreenFalse() {
		gameObject.SetActive(false);
	}

	public override void ScreenIn () {
		this.gameObject.SetActive (true);
		GetComponent<Animator> ().Play ("In");

		this.rankActual = "";
		initFriendsData ();

	}

	public override void ScreenOut (Delegate_OnOutFinished _callback)
	{
		base.ScreenOut (_callback);
		GetComponent<Animator> ().Play ("Out");
	}
	
	/// <summary>
	/// Sets all three tabs back to unselected: background hidden, clickable, white text. Each init
	/// method then highlights its own tab in blue and makes it non-interactable, so the open tab
	/// cannot be clicked to reload.
	/// </summary>
	void Reset(){
		btnGoogle.SetActive (true);
		btnGameCenter.SetActive (false);
		bgButtonFriends.enabled = false;
		buttonFriends.interactable = true;
		textFriends.color = new Color32(255,255,255,255);
		
		bgButtonGlobal.enabled = false;
		buttonGlobal.interactable = true;
		textGlobal.color = new Color32(255,255,255,255);

		bgButtonCountry.enabled = false;
		buttonCountry.interactable = true;
		textCountry.color = new Color32(255,255,255,255);
	}
	
	/// <summary>
	/// FillRanking clears the rows at once but adds the new ones later in its server callback, so
	/// the panel is shown before any rows arrive.
	/// </summary>
	public void initFriendsData(){
		Reset ();
		
		globalScreen.SetActive(false);
		countryScreen.SetActive(false);
		
		FillRanking(maxResults, "friends");
		friendsScreen.SetActive(true);
		bgButtonFriends.enabled = true;
		buttonFriends.interactable = false;
		textFriends.color = new Color32(0,150,255,255);
		

	}
	
	void amigoInvocador (){
		ResetListPos(contentFriends);
	}
	
	public void initGlobalData(){
		Reset ();
		
		friendsScreen.SetActive(false);
		countryScreen.SetActive(false);
		
		FillRanking(maxResults, "world");
		globalScreen.SetActive(true);
		bgButtonGlobal.enabled = true;
		buttonGlobal.interactable = false;
		textGlobal.color = new Color32(0,150,255,255);
	}

	public void initCountryData(){
		Reset ();
		
		globalScreen.SetActive(false);
		friendsScreen.SetActive(false);
		
		FillRanking(maxResults, "country");
		countryScreen.SetActive(true);
		bgButtonCountry.enabled = true;
		buttonCountry.interactable = false;
		textCountry.color = new Color32(0,150,255,255);
	}
	
	/// <summary>
	/// The first press only starts sign-in; once signed in, the same button opens the game services
	/// leaderboard.
	/// </summary>
	public void onClickGoogle(){		
		if (!GameServicesBase.isLoggedGames ()) {
			GameServicesBase.signInGames ();
		} else {
			GameServicesBase.showLeaderBoard(GameServicesPrice.LEADERBOARD_ID);
		}
	}
		
	/// <summary>
	/// n is the page size and rank must be "friends", "country" or "world". The page label is
	/// one-based: pagActual 2 shows "3".
	/// </summary>
	void FillRanking(int n, string rank) {

		if(this.rankActual != rank){
			pagActual = 0;
		}
		this.rankActual = rank;
		this.textNumPag.text = (pagActual+1).ToString();

		// Matched by LoadingOut on both exits of the callback: an unparsable reply and a completed
		// fill.
		this.LoadingIn();

		List<GameObject> listToFill = null;
		GameObject content = null;

		// Any other rank key leaves content null.
		switch(rank) {
		case "friends":
			content = this.contentFriends;
			break;
		case "country":
			content = this.contentCountry;
			break;
		case "world":
			content = this.contentGlobal;
			break;
		}

		if(listToFill == null){
			listToFill = new List<GameObject>();
		}
		
		// delete old rankings.
		foreach(Transform t in content.transform) {
			Destroy(t.gameObject);
		}
		
		
		ServerData.getRanking (n, rank, pagActual, delegate(string data, bool success) {
			RankingData rData = Utils.GetFromJson<RankingData>(data);
			// On an unparsable reply, the list stays empty and both paging buttons keep their
			// previous state.
			if(rData == null){
				this.LoadingOut();
				return;
			}
			// Alternates the row backgrounds: the first row is white, the second light grey (233),
			// the third white again.
			bool fondo = true;
			foreach(UserRanking user in rData.ranking) {
				GameObject go = Instantiate(this.prefabLeader) as GameObject;
				go.GetComponent<Image>().color = fondo ? new Color32(255,255,255,255) :new Color32(233,233,233,255);
				go.transform.FindChild("Marco").GetComponent<Image>().color = fondo ? new Color32(255,255,255,255):new Color32(233,233,233,255);
				// Passing false keeps the prefab's local layout values instead of its world
				// position.
				go.transform.SetParent(content.transform, false);
				listToFill.Add(go);
				
				Text textName = go.transform.FindChild("TextName").GetComponent<Text>();
				Text textPoints = go.transform.FindChild("TextPoints").GetComponent<Text>();
				Text textPosition = go.transform.FindChild("BoxNum").FindChild("Text").GetComponent<Text>();
				Text textLevel = go.transform.FindChild("Level").FindChild("Text").GetComponent<Text>();
				Image image = go.transform.FindChild("MaskAvatar").FindChild("Icon").GetComponent<Image>();
				GameObject medalOro = go.transform.FindChild("BoxNum").FindChild("IconOro").gameObject;
				GameObject medalPlata = go.transform.FindChild("BoxNum").FindChild("IconPlata").gameObject;
				GameObject medalBronce = go.transform.FindChild("BoxNum").FindChild("IconBronce").gameObject;
				// Positions 1 to 3 show one medal and no number; higher positions show the
				// formatted number and no medal. A position of 0 or below also takes this branch
				// but matches none of the three, so its medals keep their prefab state.
				if(user.RankingPosition <= 3){
					textPosition.text = "";
					if( user.RankingPosition == 1){
						medalOro.SetActive(true);
						medalPlata.SetActive(false);
						medalBronce.SetActive(false);
					}else if( user.RankingPosition == 2){
						medalOro.SetActive(false);
						medalPlata.SetActive(true);
						medalBronce.SetActive(false);
					}else if( user.RankingPosition == 3){
						medalOro.SetActive(false);
						medalPlata.SetActive(false);
						medalBronce.SetActive(true);
					}
				}else{
					textPosition.text = Utils.formatNumber(user.RankingPosition);
					medalOro.SetActive(false);
					medalPlata.SetActive(false);
					medalBronce.SetActive(false);
				}
				textName.text = user.Name;
				textPoints.text = Utils.formatNumber(user.Result);
				textLevel.text = user.Level.ToString();
				God.connection.loadImage(user.Image, image);
				// A fresh string for each row, so each add-friend listener posts the id of its own
				// row.
				string userId = user.Id+"";
				
				Button addFriend = go.transform.FindChild("ButtonFriend").GetComponent<Button>();
				// Friends already in the list get no add button. On other tabs, a click posts
				// acc=add with the id, shows loading on the current UI until the reply arrives and
				// hides the button without waiting for the result.
				if(rank == "friends") {
					addFriend.gameObject.SetActive(false);
				}else{
					
					addFriend.onClick.AddListener(
						() => {
							Dictionary<string,string> form = new Dictionary<string,string>();
							form.Add("acc", "add");
							form.Add("id", userId);
							
							God.ui.uiActual.LoadingIn();
							God.connection.postUrl(Connection.precioUrl+"amigos.php", form, new Connection.GeneralCallback((res, succ)=> {
								God.ui.uiActual.LoadingOut();
							}));
							addFriend.gameObject.SetActive(false);
							Tracker.trackSocial("Friends", "add", 1);
						}
					);
				}
				fondo = !fondo;
			}
			
			// Medal slots 0 to 2 stand for positions 1 to 3; the numeric position shows only when
			// the position is above 3.
			this.myMedals[0].gameObject.SetActive(rData.pos == 1); 
			this.myMedals[1].gameObject.SetActive(rData.pos == 2); 
			this.myMedals[2].gameObject.SetActive(rData.pos == 3); 
			this.myPosition.gameObject.SetActive(rData.pos > 3);  
			
			this.myPosition.text = rData.pos+"";
			God.connection.loadImage(God.Perfil.Image, this.myImage);
			this.myLevel.text = God.Perfil.Level+"";
			this.myName.text = God.Perfil.Name;
			this.myScore.text = Utils.formatNumber(rData.score);

			// sendScore globalScore
			GameServicesBase.sendScore( (int)rData.score, GameServicesPrice.LEADERBOARD_ID);

			// Runs after the returned score has been sent to game services.
			this.ResetListPos(content);
			if(pagActual ==0){
				this.butPrev.interactable = false;
			}else{
				this.butPrev.interactable = true;
			}
			
			
			
			// Next stays enabled whenever a full page comes back. With n = 10, exactly 10 rows
			// keep it enabled even if no further rows exist; 7 rows disable it.
			if(rData.ranking.Count < n){
				this.butNext.interactable = false;
			}else{
				this.butNext.interactable = true;
			}
			
			this.LoadingOut();
		});	
	}
	
	
	
	/// <summary>
	/// Reset shows btnGoogle and hides btnGameCenter.
	/// </summary>
	public GameObject btnGoogle;
	public GameObject btnGameCenter;

	public void OnButtonGameCenterClicked()
	{
		GameServicesBase.showLeaderBoard (GameServicesPrice.LEADERBOARD_ID);
	}

}

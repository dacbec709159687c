/*
 * Shows the category the wheel landed on before a question, or a duel label when the match has a
 * duel and is multiplayer. Success moves on to the duel or question screen. Cancel charges the
 * re-spin price, then reopens the wheel or, if payment fails, this popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestionTheme : PopupBase {

    public Button startWheel;
    public Button reWheel;
    public Text category;
    public Image catIcon;

    bool isDuel;

    void DelayScreenFalse(){
        God.popups.gameObject.SetActive (false);
        this.gameObject.SetActive (false);
        God.popups.popupActual = null;
    }
        

    public override void PopupIn(){
        base.PopupIn ();

        // Fixed while the popup is open, so Success goes to the screen matching what was shown.
        isDuel = God.app.partidaActual.duelo!=null && !God.app.partidaActual.isSinglePlayer;
        God.popups.gameObject.SetActive (true);
        this.gameObject.SetActive (true);

        // Looked up by the question's genre id; in the duel case category entry 0 is used instead.
        Ccategoria cat = God.app.categorias [God.app.partidaActual.pregunta.id_genero];

        if (isDuel) {
            cat = God.app.categorias[0];

            category.text = LocaleManager.getLiteral("_duelo");

            reWheel.gameObject.SetActive(false);
        } else {
            category.text = cat.nombre;
            reWheel.gameObject.SetActive(true);
        }

        // The re-spin button's label shows the price taken from config.
        reWheel.transform.FindChild("Text").GetComponent<Text>().text = God.config.re_tirar_ruleta.ToString();

        if (cat.image != null) {
            // Builds a sprite from the whole texture with a bottom-left pivot at 128 pixels per
            // unit; it is assigned only when catIcon is set.
            Sprite sprite = Sprite.Create (cat.image, new Rect (0, 0, cat.image.width, cat.image.height), Vector2.zero, 128);
            if (catIcon != null) {
                catIcon.sprite = sprite;
            }
        }

        if (!isDuel)
        {
            reWheel.gameObject.SetActive(true);
        }

        GetComponent<Animator>().Play("In");

        // An interstitial ad request is made each time the popup opens.
        InterstialManager.showInterstitial(InterstialManager.KeyPoint.InterNavigationScreen);
    }

    public override void PopupOut() {
        GetComponent<Animator>().Play("Out");
        // Deactivation waits 0.1 seconds so the Out animation can begin.
        Invoke ("DelayScreenFalse", 0.1f);
    }

    public void PopupQuestionTheme() {
        God.popups.OpenPopup( God.popups.questionTheme );
    }
        
    public void Success() {
        PopupOut ();

        if (isDuel) {
            God.ui.OpenUI (God.ui.duelo);
        } else {
            God.ui.OpenUI (God.ui.question);
        }
    }

    public void Cancel() {
        PopupOut ();

        // cobrar la re-tirada
        God.cash.spendCash( God.config.re_tirar_ruleta, delegate(bool isOk){
            // On success the wheel can be spun again and is shown; on failure this popup reopens
            // so the landed category is still on screen.
            if(isOk){
                startWheel.interactable = true;
                God.newRulet.show();
            }else{
                God.popups.OpenPopup( God.popups.questionTheme );
            }
        });
    }
}

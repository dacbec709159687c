using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The player's coins, kept locally (PlayerPrefsEncrypted) and on the server under "cash". A new
/// player starts with God.config.init_cash, so God makes the config before this.
/// </summary>
public class CashController {
	public delegate void SpendCallback(bool ok);

	private static String CASH_KEY = "cash";
	private int cash;

	public CashController() {
		cash = PlayerPrefsEncrypted.GetInt(CASH_KEY, God.config.init_cash);
	}

	public int Get() {
		return cash;
	}

	/// <summary>
	/// A non-null server value replaces the local count.
	/// </summary>
	public void initFromUser() {
		ServerData.getKeyValue(CASH_KEY, delegate(System.Object newVal) {
			if (newVal != null) {
				cash = (int) Connection.parseShitData(newVal, "int");
				PlayerPrefsEncrypted.SetInt(CASH_KEY, cash);
				refresh();
			}
		});
	}

	public void awardCash(int amount) {
		cash += amount;
		saveCash();
	}

	/// <summary>
	/// Coins won at the end of a multiplayer match.
	/// </summary>
	public void AddCashFromPartida(int amount) {
		awardCash(amount);
		Tracker.trackGame("Cash", "Partida", amount);
	}

	/// <summary>
	/// Short of coins nothing is spent: the coins popup opens (it leads to the store) once the
	/// caller's popup has closed, and callback(false) runs when the coins popup is closed, so what
	/// the caller reopens then stays in front.
	/// </summary>
	public void spendCash(int amount, SpendCallback callback) {
		if (amount > cash) {
			God.ui.StartCoroutine(shortOfCash(callback));
			return;
		}
		cash -= amount;
		saveCash();
		callback(true);
	}

	// A closing popup hides the popups 0.1 s after its Out animation starts.
	private IEnumerator shortOfCash(SpendCallback callback) {
		yield return new WaitForSeconds(0.2f);
		God.popups.openMonedesPopup(LocaleManager.getLiteral("_monedas_insuficientes"), delegate(bool toStore) {
			callback(false);
		});
	}

	private void saveCash() {
		PlayerPrefsEncrypted.SetInt(CASH_KEY, cash);
		ServerData.setKeyValue(CASH_KEY, cash);
		refresh();
	}

	/// <summary>
	/// Home shows the coins; an open store rolls its counter up to the new amount.
	/// </summary>
	private void refresh() {
		God.ui.home.UpdateData();
		if (God.popups.popupActual == God.popups.store) {
			God.popups.store.UpdateData();
		}
	}
}

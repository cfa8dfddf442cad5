/*
 * Decides when two ad-based rewards are offered: a menu button that pays gems for a video, and an
 * ad chest spawned in town. Awake restores the times the chest was last opened and the menu ad
 * last viewed, seeding past times on first run. The Check methods compare those times against
 * delays. Both checks stop while the server time is not updated or TimeHacker reports a clock
 * mismatch. Reward callbacks save the new timestamps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdPromoController : MonoBehaviour {

    #region Global Variables
    public ItemAsset adChest;
    public GameObject currentChest;
	/// <summary>
	/// Gems granted per menu ad view.
	/// </summary>
	private int menuAdReward{
		get{
			return 2;
		}
	}
    /// <summary>
    /// Minutes after the last opening before a chest may spawn; AdChestOpened rolls it again to a
    /// value from 30 to 89.
    /// </summary>
    private int adChestDelay = 60;
	private int menuAdViewDelay = 240;

    private string adChestSave;
	private string menuAdViewSave;

    private DateTime lastOpened;
	private DateTime lastViewed;

	/// <summary>
	/// Once set, TimeHacker keeps returning true for the life of this object.
	/// </summary>
	private bool logged;
	private bool viewed;

	#endregion

	// Use this for initialization
	void Awake () {
		adChestSave = Definitions.m_CharacterSavePath + "&tag=adChest";
		menuAdViewSave = Definitions.m_CharacterSavePath + "&tag=menuAd";
		if (ES2.Exists(adChestSave)) {
			lastOpened = Helpers.ConvertFromUnixTimestamp(ES2.Load<double>(adChestSave));
		} else {
			// Seeded 50 minutes back against the 60-minute delay, so a new player's first chest
			// can appear after 10 minutes.
			lastOpened = DateTime.UtcNow.AddMinutes(-50);
			ES2.Save(Helpers.ConvertToUnixTimestamp(lastOpened), adChestSave);
		}

		if (ES2.Exists(menuAdViewSave)) {
			lastViewed = Helpers.ConvertFromUnixTimestamp(ES2.Load<double>(menuAdViewSave));
		} else {
			// Seeded 300 minutes back, past the 240-minute delay, so the gem button is offered
			// straight away.
			lastViewed = DateTime.UtcNow.AddMinutes(-300);
			ES2.Save(Helpers.ConvertToUnixTimestamp(lastViewed), menuAdViewSave);
		}
    }

	bool TimeHacker(){
		// True when the device clock is more than one day behind or more than two days ahead of
		// ServerCheck.TS. The first detection logs and saves a flag to "ph.es".
		if (logged || (DateTime.UtcNow.AddDays(1) < Helpers.ConvertFromUnixTimestamp(ServerCheck.TS)
			             || DateTime.UtcNow.AddDays(-2) > Helpers.ConvertFromUnixTimestamp(ServerCheck.TS))) {
			if (!logged) {
				logged = true;
				MyAnalytics.LogWTF("TH", "TIME HACKER");
				ES2.Save(true, "ph.es");
			}
			return true;
		}
		return false;
	}

	public void WatchAdForGems () {
		// While viewed is set, CheckForMenuAd cannot show the button again. After 60 seconds it
		// may return if no reward arrived, since lastViewed changes only in RewardGems.
		viewed = true;
		GameController.instance.hud.adForGemButton.SetActive(false);
		AdManager.instance.ShowAdWithCallback(RewardGems);
		StartCoroutine(ResetViewed());
	}

	IEnumerator ResetViewed () {
		yield return new WaitForSeconds(60);
		viewed = false;
	}

	void RewardGems () {
		MyAnalytics.LogSuccess("MenuAd");
		GameController.instance.goods.AddGem(menuAdReward);
		lastViewed = DateTime.UtcNow;
		ES2.Save(Helpers.ConvertToUnixTimestamp(lastViewed), menuAdViewSave);
		GameController.instance.hud.adForGemButton.SetActive(false);
	}

	public void CheckForMenuAd () {
		if (!ServerCheck.UPDATED || TimeHacker() || viewed) {
			return;
		}
		// The button shows again only 240 minutes after the last rewarded view.
		if (lastViewed.AddMinutes(menuAdViewDelay) < DateTime.UtcNow ) {
			GameController.instance.hud.adForGemButton.SetActive(true);
		} else {
			GameController.instance.hud.adForGemButton.SetActive(false);
		}
	}

	public void CheckForAdPromo () {
		// Chests spawn only in Photon offline mode.
		if (!PhotonNetwork.offlineMode) {

			return;
		}
		if (!ServerCheck.UPDATED || TimeHacker()) {

			return;
		}
		if (lastOpened.AddMinutes(adChestDelay) < DateTime.UtcNow) {
			// A new chest is taken from the pool only when none is active, so repeated checks do
			// not stack chests.
			if (currentChest == null || !currentChest.gameObject.activeInHierarchy) {
				currentChest = FastPoolManager.GetPool(adChest.id, adChest.prefab).FastInstantiate(null);
				currentChest.GetComponent<AdChest>().Init(GameController.instance.town.otherEntry.position);
			}
		}
	}

	public void AdChestOpened () {
		lastOpened = DateTime.UtcNow;
		ES2.Save(Helpers.ConvertToUnixTimestamp(lastOpened), adChestSave);
		adChestDelay = UnityEngine.Random.Range(30, 90);
    }
    ///If user hacks the time, slow them down
    public void TimeCheated () {
		// Pushes the chest timer two days into the future so CheckForAdPromo spawns nothing until
		// then plus the delay. lastViewed is saved back unchanged.
		lastOpened = DateTime.UtcNow.AddDays(2);
		ES2.Save(Helpers.ConvertToUnixTimestamp(lastOpened), adChestSave);
		ES2.Save(Helpers.ConvertToUnixTimestamp(lastViewed), menuAdViewSave);
	}
}

/*
 * Decides, after a 3 s delay, whether to show a timed in-app deal banner and fills in its text.
 * The first run stores an end time three days ahead under "promosale", and only "gg_promo" is
 * shown while that window is open. Once it has passed, other products go to ShowHoliday if a
 * purchase exists. ShowHoliday uses a seven-day window per product id and shows the deal only in
 * its last 48 hours. Hide closes the windows by stamping the current time, and Buy passes the
 * stored product id to the purchase call.
 */
using UnityEngine;
using MovementEffects;
using System.Collections.Generic;

public class SalePromo : MonoBehaviour
{
	string productId;
	public TMPro.TextMeshProUGUI text;
	double endTime;
	double hourLeft;

	void Awake()
	{
		// The banner stays hidden until _DelayInit decides to show it.
		gameObject.SetActive(false);
	}

	public void Init(int coins, string price, string productId)
	{
		Timing.RunCoroutine(_DelayInit(coins, price, productId));
	}

	IEnumerator<float> _DelayInit(int coins, string price, string productId)
	{
		yield return Timing.WaitForSeconds(3f);
		endTime = PlayerPrefs.GetFloat("promosale", 0f);
		// A stored 0 means no window exists yet. On that first run, products other than "gg_promo"
		// stop here without being shown.
		if (endTime == 0d) {
			endTime = Helpers.ConvertToUnixTimestamp(System.DateTime.UtcNow.AddDays(3d));
			PlayerPrefs.SetFloat("promosale", (float)endTime); //Save time
			if (productId != "gg_promo") {
				yield break;
			}
		}
		hourLeft = endTime - Helpers.GetTimeStamp();
		if (hourLeft < 0d) {
			if (GameController.instance.goods.Purchased() && productId != "gg_promo") {
				ShowHoliday(coins, price, productId);
			}
			yield break;
		}
		if (productId != "gg_promo") {
			yield break;
		}
		// Converted to whole hours, for example 9000 s gives 2.5, which floors to 2.
		hourLeft = Mathf.Floor((float)(hourLeft / 3600d));
		this.productId = productId;
		text.text = GameController.instance.lang.Translate(Definitions.kDealIap).Replace("%s", price).Replace("%t", hourLeft.ToString()).Replace("%c", Definitions.GemPrice(coins));
		gameObject.SetActive(true);
	}

	void ShowHoliday(int coins, string price, string productId)
	{
		endTime = PlayerPrefs.GetFloat(productId, 0f);
		if (endTime == 0d) {
			endTime = Helpers.ConvertToUnixTimestamp(System.DateTime.UtcNow.AddDays(7d));
			PlayerPrefs.SetFloat(productId, (float)endTime); //Save time
		}
		hourLeft = endTime - Helpers.GetTimeStamp();
		hourLeft = Mathf.Floor((float)(hourLeft / 3600d));
		if (hourLeft < 0d) {
			return;
		}
		// A fresh seven-day window is 168 h, so the banner stays hidden until 48 h or fewer
		// remain.
		if (hourLeft > 48d) { // 2 days
			return;
		}
		this.productId = productId;
		text.text = GameController.instance.lang.Translate(Definitions.kDealIap).Replace("%s", price).Replace("%t", hourLeft.ToString()).Replace("%c", Definitions.GemPrice(coins));
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		PlayerPrefs.SetFloat("promosale", (float)Helpers.GetTimeStamp());
		// The -1 default marks a key that was never saved, so only products with their own window
		// get it closed.
		if (PlayerPrefs.GetFloat(productId, -1f) != -1f) {
			PlayerPrefs.SetFloat(productId, (float)Helpers.GetTimeStamp());
		}
	}

	public void Buy()
	{
		GameController.instance.pppp.BuyProductID(productId);
	}
}

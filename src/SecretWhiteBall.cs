/*
 * A hidden menu egg that awards a prize item once, after REQUIRED clicks. Awake disables the egg
 * if the prize flag is already saved or if no character save exists. Click counts only while
 * canClick is set. On exactly the REQUIRED-th click it adds the prize, saves the flag and the
 * game, and hides itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using DG.Tweening;

public class SecretWhiteBall : MonoBehaviour
{
	const int REQUIRED = 168;
	public ItemAsset prize;
	public Button egg;
	public Image eggImg;
	int count;
	string savePath;
	bool canClick;
	public string achievementId = "ACHIEVEMENT_ID";
	bool isEnabled;
	bool started;

	void Awake()
	{
		savePath = Definitions.m_CharacterSavePath + "&tag=secretWhiteBall";
		isEnabled = true;
		canClick = false;
		egg.interactable = false;
		eggImg.enabled = false;
		if (ES2.Exists(savePath) || !ES2.Exists(Definitions.m_CharacterSavePath)) {
			gameObject.SetActive(false);
			isEnabled = false;
		}
	}

	void Start()
	{
		started = true;
	}

	void OnEnable()
	{
		egg.enabled = false;
		eggImg.enabled = false;
	}

	public void Click()
	{
		if (!canClick) {
			return;
		}
		++count;
		GameController.instance.sound.PlaySfx(Sfx.combineSlot);
		// If the inventory refuses the prize, count moves past REQUIRED and never equals it again,
		// so no later click grants the prize.
		if ((count == REQUIRED) && GameController.instance.hud.inventory.AddToInventory(prize, 1, false)) {
			GameController.instance.sound.PlaySfx(Sfx.bossEnd);
			ES2.Save<bool>(true, savePath);
			gameObject.SetActive(false);
			GameController.instance.Save();
			MyAnalytics.LogSuccess("SecretEggMenu");
			isEnabled = false;
		}
	}
}

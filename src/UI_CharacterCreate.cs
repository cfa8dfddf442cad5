/*
 * Character creation screen that previews the selected race, lets the player buy locked races with
 * gems, and creates the character. Create builds a level 1 Character with the chosen or random
 * nickname and saves it with ES2 to savePath. It then makes that character the current hero, opens
 * the ready screen and replaces the inventory with the race's starting weapon and items. The race
 * selector owns the current index and unlock state; this class reads it and forwards unlocks.
 */
using UnityEngine;
using DG.Tweening;

using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Crosstales.BWF;
using Crosstales.BWF.Manager;

public class UI_CharacterCreate : MonoBehaviour
{
    [SerializeField]
    InputField nicknameInput;

    [SerializeField]
    UI_ChracterCreateItem race;
    [SerializeField]
    RectTransform hairRect;

    public TextMeshProUGUI gemText;
    public Transform gemTextTransform;

    public TextMeshProUGUI hp;
    public TextMeshProUGUI mp;
    public TextMeshProUGUI stamina;

    public Image item1;
    public Image item2;
    public Image item3;

    public Image head;
    public Image face;
    public Image hair;
    public Image body;
    public Image arm;
    public Image weapon;

    string randomName;
    bool started;

    /// <summary>
    /// Save location for the new character; it must be set before Create runs.
    /// </summary>
    public string savePath;

    Character hero;

    void Start()
    {
        if (Definitions.XIAOMI)
        {
            // Range with ints excludes the top, so the suffix is between 0 and 999999998.
            randomName = "玩家_" + Random.Range(0, 999999999);
        }
        else
        {
            randomName = "Player_" + Random.Range(0, 999999999);
        }

        nicknameInput.text = randomName;
    }

    public void Create()
    {
        GameController.instance.sound.PlayClick();

        bool unlocked = race.CurrentUnlocked;

        // A negative index with an unlocked race does nothing and shows no message.
        if (race.Index >= 0 && unlocked)
        {
            hero = new Character();
            // An emptied field falls back to the random name made in Start.
            hero.nickname = (nicknameInput.text) == string.Empty ? randomName : nicknameInput.text;

            if (Definitions.XIAOMI)
            {
                // The filter runs twice, first with the simple check on and then with it off, and
                // each pass uses its own word list.
                BadWordManager.isSimpleCheck = true;
                hero.nickname = BadWordManager.ReplaceAll(hero.nickname, "xiaomi_cn");
                BadWordManager.isSimpleCheck = false;
                hero.nickname = BadWordManager.ReplaceAll(hero.nickname, "xiaomi_en");
            }

            hero.race = race.Index;
            hero.level = 1;

            ES2.Save(hero, savePath);

            GameController.instance.hero = hero;
            GameController.instance.hud.menu.ReadyScreen();

            CharacterRaceAsset cr = GameController.instance.hud.characterCreate.RaceAssetAtIndex(hero.race);

            // analytics
            MyAnalytics.LogClick(race.CurrentCharacter.title, "Created");

            // clear items and give character selected race items
            GameController.instance.hud.inventory.Clear();
            // Equipped and carried items are cleared before the race's weapon and items are added,
            // and ForceSave writes the result.
            GameController.instance.hud.inventory.ClearEquipped();
            GameController.instance.hud.inventory.AddToInventory(cr.startingWeapon, 1, true);
            for (int i = 0; i < cr.startingItems.Length; ++i)
            {
                GameController.instance.hud.inventory.AddToInventory(cr.startingItems[i], 1, true);
            }

            GameController.instance.hud.inventory.ForceSave();
        }
        else if (!unlocked)
        {
            GameController.instance.hud.message.Show(Definitions.kCharacterLocked, true);
        }

    }

    public void UpdatePreview(CharacterRaceAsset selected, bool unlocked)
    {
        hp.text = Definitions.HpStr(selected.baseHP);
        mp.text = Definitions.MpStr(selected.baseMP);
        stamina.text = Definitions.StaminaStr(selected.baseStamina);

        item1.sprite = selected.startingWeapon.sprite;
        // Reads startingItems[0] and [1], so each race asset needs at least two starting items.
        item2.sprite = selected.startingItems[0].sprite;
        item3.sprite = selected.startingItems[1].sprite;

        hair.sprite = selected.hairSprite;
        hair.SetNativeSize();
        body.sprite = selected.bodySprite;
        arm.sprite = selected.armSprite;
        head.sprite = selected.headSprite;
        weapon.sprite = selected.startingWeapon.sprite;
        weapon.SetNativeSize();

        hairRect.anchoredPosition = selected.uiHairPos;

        // Locked races are shown as black silhouettes.
        if (unlocked)
        {
            hair.color = Color.white;
            body.color = Color.white;
            arm.color = Color.white;
            weapon.color = Color.white;
            face.color = Color.white;
            head.color = Color.white;
        }
        else
        {
            hair.color = Color.black;
            body.color = Color.black;
            arm.color = Color.black;
            weapon.color = Color.black;
            face.color = Color.black;
            head.color = Color.black;
        }
    }

    void OnEnable()
    {
        UpdateGemText();
    }

    public void UpdateGemText()
    {
        gemText.text = Definitions.GemPrice(GameController.instance.goods.Gems);
    }

    public void BuyCharacter()
    {
        // Gems are removed before logging, so the analytics call receives the remaining balance.
        if (GameController.instance.goods.Gems >= race.CurrentCharacter.gemValue)
        {
            GameController.instance.goods.RemoveGems(race.CurrentCharacter.gemValue);
            race.Unlock(race.CurrentCharacter, true);
            UpdateGemText();

            // analytics
            MyAnalytics.LogGemExchange(race.CurrentCharacter.title, GameController.instance.goods.Gems);
        }
        else
        {
            // Not enough gems: plays a sound, shows a message and shakes the gem text for one
            // second.
            GameController.instance.sound.PlaySfx(Sfx.gem);
            GameController.instance.hud.message.Show(Definitions.kNotEnoughtGems, true);

            gemTextTransform.DOShakePosition(1, 10, 10);
        }
    }

    public void UnlockCharacter(CharacterRaceAsset chr)
    {
        race.Unlock(chr, false);
    }

    /// <summary>
    /// Casts the selector's asset at index i; other scripts use this to find a hero's race.
    /// </summary>
    public CharacterRaceAsset RaceAssetAtIndex(int i)
    {
        return (CharacterRaceAsset)race.AssetAtIndex(i);
    }
}

/*
 * One character save slot in the selection menu, with an ES2 save path tagged by the slot index.
 * Enabling the slot loads the saved hero into the display or clears it. Select either picks the
 * loaded hero or opens creation for this path. Delete asks for confirmation before wiping the
 * slot's saves.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class UI_CharacterSlot : MonoBehaviour
{
    public Image sprite;
    public Text nickname;
    public TextMeshProUGUI level;
    /// <summary>
    /// Must not change after Awake, which builds savePath from it.
    /// </summary>
    public int index;
    public GameObject deleteButton;

    string savePath;

    Character hero;

    bool started;

    void Awake()
    {
        savePath = Definitions.m_CharacterSavePath + "&tag=char_" + index;
    }

    /// <summary>
    /// Unity runs OnEnable before Start, so the started flag skips that first call and Start
    /// replays it.
    /// </summary>
    void Start()
    {
        started = true;
        OnEnable();
    }

    void OnEnable()
    {
        if (started)
        {
            if (ES2.Exists(savePath))
            {
                deleteButton.SetActive(true);
                LoadSlot();
            }
            else
            {
                ClearSlot();
            }
        }
    }

    void LoadSlot()
    {
        hero = ES2.Load<Character>(savePath);
        nickname.text = hero.nickname;

        level.text = GameController.instance.hud.characterCreate.RaceAssetAtIndex(hero.race).Title;

        sprite.sprite = GameController.instance.hud.characterCreate.RaceAssetAtIndex(hero.race).sprite;
        sprite.enabled = true;
    }

    void ClearSlot()
    {
        sprite.enabled = false;
        nickname.text = string.Empty;
        level.text = string.Empty;

        deleteButton.SetActive(false);
    }

    public void Select()
    {
        if (ES2.Exists(savePath))
        {
            // Uses the hero loaded by LoadSlot when the slot was last enabled.
            GameController.instance.hero = hero;
            GameController.instance.playerSlot = index;
            GameController.instance.hud.menu.ReadyScreen();
        }
        else
        {
            GameController.instance.hud.menu.CreateCharacter(savePath);
            GameController.instance.playerSlot = index;
        }
    }

    public void Delete()
    {
        GameController.instance.sound.PlayClick();

        GameController.instance.hud.yesNoPrompt.ShowPrompt(GameController.instance.lang.Translate(Definitions.kDeleteSlotText), DoDelete,
            GameController.instance.lang.Translate(Definitions.kYes), DoCancel, GameController.instance.lang.Translate(Definitions.kNo));
    }

    void DoDelete()
    {
        GameController.instance.sound.PlayClick();

        // playerSlot is set to this slot before the inventory, map and zone saves are deleted.
        ES2.Delete(savePath);

        GameController.instance.playerSlot = index;

        GameController.instance.hud.inventory.Delete();
        GameController.instance.map.Delete();
        GameController.instance.DeleteZoneSave();

        ClearSlot();
    }

    void DoCancel()
    {
        GameController.instance.sound.PlayClick();
    }
}

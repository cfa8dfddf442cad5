using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Race picker of the character creation screen. Free races are open; the others are unlocked by
/// gems or a character card, and each unlock is kept in the save.
/// </summary>
public class UI_ChracterCreateItem : MonoBehaviour
{
    public CharacterRaceAsset[] races;
    public Text raceName;
    public Text price;
    public GameObject buyButton;

    int current;

    void OnEnable()
    {
        Refresh();
    }

    public int Index
    {
        get { return races.Length > 0 ? current : -1; }
    }

    public bool CurrentUnlocked
    {
        get { return Unlocked(current); }
    }

    public CharacterCreateAsset CurrentCharacter
    {
        get { return races[current]; }
    }

    public CharacterCreateAsset AssetAtIndex(int i)
    {
        return races[i];
    }

    public void Next()
    {
        Select(current + 1);
    }

    public void Previous()
    {
        Select(current - 1);
    }

    public void Unlock(CharacterCreateAsset race, bool purchased)
    {
        int i = System.Array.IndexOf(races, race);
        if (i < 0)
        {
            return;
        }
        ES2.Save(true, SavePath(i));
        // A card unlock plays its own sound in the inventory.
        if (purchased)
        {
            GameController.instance.sound.PlaySfx(Sfx.bossEnd);
        }
        if (i == current)
        {
            Refresh();
        }
    }

    void Select(int i)
    {
        GameController.instance.sound.PlayClick();
        current = (i + races.Length) % races.Length;
        Refresh();
    }

    void Refresh()
    {
        bool unlocked = Unlocked(current);
        raceName.text = races[current].Title;
        price.text = unlocked ? string.Empty : Definitions.GemPrice(races[current].gemValue);
        buyButton.SetActive(!unlocked);
        GameController.instance.hud.characterCreate.UpdatePreview(races[current], unlocked);
    }

    bool Unlocked(int i)
    {
        return races[i].gemValue <= 0 || ES2.Exists(SavePath(i));
    }

    string SavePath(int i)
    {
        return Definitions.m_CharacterSavePath + "&tag=race_" + races[i].name;
    }
}

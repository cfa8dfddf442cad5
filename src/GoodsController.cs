using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The gem wallet and the buyer and cheater marks. Gems are kept obscured, saved in the
/// character save and shown as a plain number in the HUD's gem counter.
/// </summary>
public class GoodsController : MonoBehaviour
{
    private ObscuredInt gems;

    private string GemsSavePath
    {
        get { return Definitions.m_CharacterSavePath + "&tag=gems"; }
    }

    // GameController.Start reads the counter, so it is filled before any Start runs.
    void Awake()
    {
        RefreshFromSave();
    }

    public int Gems
    {
        get { return gems; }
    }

    public void AddGem(int amount)
    {
        gems = (int)gems + amount;
        SaveGems();
    }

    /// <summary>
    /// May leave the balance negative (a server refund); NetworkManager checks for that.
    /// </summary>
    public void RemoveGems(int amount)
    {
        gems = (int)gems - amount;
        SaveGems();
    }

    public void RefreshFromSave()
    {
        gems = ES2.Exists(GemsSavePath) ? ES2.Load<int>(GemsSavePath) : 0;
        ShowGems();
    }

    private void SaveGems()
    {
        ES2.Save<int>(gems, GemsSavePath);
        ShowGems();
    }

    private void ShowGems()
    {
        GameController.instance.hud.uiGems.inGameGemCount.text = ((int)gems).ToString();
    }

    public bool Purchased()
    {
        return ES2.Exists(Definitions.m_CharacterSavePath + "&tag=purchased");
    }

    /// <summary>
    /// Marks the player as a buyer: "p.es" also clears a potential hack and restores the tag
    /// when GameController starts.
    /// </summary>
    public void HasPurchased()
    {
        ES2.Save<bool>(true, "p.es");
        ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=purchased");
    }

    /// <summary>
    /// Flags the player as a cheater, the way GameController reads it back on the next launch.
    /// </summary>
    public void ManWTF()
    {
        if (GameController.fingHacker)
        {
            return;
        }
        GameController.fingHacker = true;
        ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=confirmhack");
        MyAnalytics.LogWTF(GameController.instance.uid, "ManWTF");
    }

    // The mark AdPromoController leaves when the device clock is off.
    public bool timeCheat
    {
        get { return ES2.Exists("ph.es"); }
    }
}

/*
 * Shared constants and small helpers that only build strings or read Application flags; none of
 * them keeps state, so any class may call them at any time.
 */
using System.Globalization;
using UnityEngine;

/// <summary>
/// Build flags, versions, layers, pool ids, animator parameters and the message keys. A message
/// key is the English text itself, which LanguageController translates.
/// </summary>
public static class Definitions
{
    // A Google Play build.
    public static readonly bool XIAOMI = false, AMAZON = false;

    public const string BuildVersion = "1.0";
    public const string VERSION = ".51";

    // The character save file; the query part lets callers append "&tag=name".
    public const string m_CharacterSavePath = "character.es?encrypt=false";

    // The names the animation RPCs send.
    public const string anim_Move = "Moving";
    public const string anim_Direction = "Direction";
    public const string anim_Attack = "Attack";
    public const string anim_Jump = "Jump";
    public const string xmasoff = "xmasoff";
    public const string xmasblink = "xmasblink";

    /// <summary>
    /// Compared with GameObject.layer, as Ammo and GunTrap do with kEnemyLayer, so these must match
    /// the layer indices set in the project; Unity layers run from 0 to 31.
    /// </summary>
    public const int kPlayerLayer = 8;
    public const int kEnemyLayer = 9;
    public const int kNPCLayer = 10;
    public const int kInteractableLayer = 11;
    public const int kBlockTrap = 28;

    /// <summary>
    /// DamageText hands itself back to the pool under this id with no prefab; it stays below the
    /// ids over 10000 that DeathEffect uses for effect pools.
    /// </summary>
    public const int kDmgTextPoolId = 5001;
    public const int kGameFullError = 32765;

    /// <summary>
    /// Each key below is looked up with LanguageController.Translate, as ShowQuit does with kYes
    /// and kNo, so editing a key's text also changes what the translator looks up.
    /// </summary>
    public const string kYes = "Yes";
    public const string kNo = "No";
    public const string kCancel = "Cancel";
    public const string kLoad = "Load";
    public const string kConfirmLoadText = "Load your cloud save? The progress on this device will be replaced.";
    public const string kCantDropText = "You can't do that here";
    public const string kCantSellText = "This item can't be sold";
    public const string kCharacterLocked = "This character is locked";
    public const string kCheckConnectionText = "Please check your internet connection";
    public const string kCombineFailed = "The combination failed";
    public const string kCombineSuccess = "Success chance: %d%";
    public const string kCombineUnknown = "Unknown combination";
    public const string kDealIap = "%c gems for only %s! %t hours left";
    public const string kDeleteSlotText = "Delete this character?";
    public const string kGameFullText = "The game is full";
    public const string kImminentBoss = "A boss is coming!";
    public const string kInventoryFullText = "Your inventory is full";
    public const string kJoinedText = "%s joined the game";
    public const string kLeftText = "%s left the game";
    public const string kMissingItem = "Missing %s";
    public const string kMissingMaterialsText = "Missing materials";
    public const string kNeedBetterEquipement = "You need better equipment";
    public const string kNegativeGems = "Your gem balance is negative";
    public const string kNotEnoughtCoins = "Not enough coins";
    public const string kNotEnoughtGems = "Not enough gems";
    public const string kOutOfAmmoCustom = "Out of %s";
    public const string kSelectToSplit = "Select a stack to split";
    public const string kShareTextText = "Come and survive with me! ";
    public const string kUnlockedCharacter = "%s unlocked!";

    /// <summary>
    /// True only where the platform can check the install and reports it as not genuine; where no
    /// check is available it is false.
    /// </summary>
    public static bool FakeFuck()
    {
        return Application.genuineCheckAvailable && !Application.genuine;
    }

    /// <summary>
    /// Whole number with comma thousands separators whatever the device culture, e.g. 1234567 gives
    /// "1,234,567".
    /// </summary>
    public static string GemPrice(int gems)
    {
        return gems.ToString("N0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Label, one space, then the number, e.g. HpStr(50) gives "HP 50"; MpStr and StaminaStr follow
    /// the same form.
    /// </summary>
    public static string HpStr(int hp)
    {
        return "HP " + hp;
    }

    public static string MpStr(int mp)
    {
        return "MP " + mp;
    }

    public static string StaminaStr(int stamina)
    {
        return "Stamina " + stamina;
    }

    /// <summary>
    /// Starts with a space, e.g. 5 gives " (+5%)".
    /// </summary>
    public static string AdditionalSuccess(int bonus)
    {
        return " (+" + bonus + "%)";
    }
}

using UnityEngine;

/// <summary>
/// A playable race: its body sprites, base stats and the items a new character starts with.
/// </summary>
[CreateAssetMenu(fileName = "CharacterCreate_Race", menuName = "Items/CharacterCreate_Race")]
public class CharacterRaceAsset : CharacterCreateAsset
{
    [Header("Body")]
    public Sprite headSprite;
    public Sprite hairSprite;
    public Sprite bodySprite;
    public Sprite armSprite;
    public Sprite legSprite;

    [Header("Position of the hair on the create screen")]
    public Vector2 uiHairPos;

    [Header("Base stats")]
    public int baseHP;
    public int baseMP;
    public int baseStamina;

    [Header("Starting items, at least two besides the weapon")]
    public ItemAsset startingWeapon;
    public ItemAsset[] startingItems;
}

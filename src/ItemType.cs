/// <summary>
/// Kind of an item. Helm and Accesory are the names the equipment code uses for Hat and Ring;
/// they share the same values.
/// </summary>
public enum ItemType
{
    None,
    Weapon,
    Shield,
    Hat,
    Body,
    Ring,
    Axe,
    PickAxe,
    Food,
    Traps,
    Pet,
    Egg,
    Scroll,
    ComboBook,
    TreasureChest,
    characterCard,
    Helm = Hat,
    Accesory = Ring
}

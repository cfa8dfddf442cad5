/// <summary>
/// Sound effects; each value is the index of its child under SoundController's sound node, so
/// the children follow this order. none (child 0) is never played, and it is the default of
/// every sound field left unset.
/// </summary>
public enum Sfx
{
    none,
    click,
    coin,
    gem,
    loot,
    sell,
    craft,
    combineSlot,
    combining,
    combineSuccess,
    combineFail,
    takeDamage,
    resurrect,
    gameover,
    bossEnd,
    portalOpen,
    missiles,
    emote,
    camera
}

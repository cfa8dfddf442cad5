/*
 * Adds nothing to CharacterCreateAsset except its own create-menu entry.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "CharacterCreate_Pet", menuName = "Items/CharacterCreate_Pet")]
public class PetAsset : CharacterCreateAsset {
}

/*
 * Holds an editor-assigned array of UnitAssetList assets named dayMonsters.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "SurvivalMonsterAssetList", menuName = "Items/SurvivalMonsterAssetList")]
public class SurvivalMonsterAssetList : ScriptableObject {
	public UnitAssetList[] dayMonsters;
}

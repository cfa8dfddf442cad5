using UnityEngine;

/// <summary>
/// Trap definition referenced by id through TrapsAssetList.
/// </summary>
[CreateAssetMenu (fileName = "LevelTrapAsset", menuName = "Items/LevelTrapAsset")]
public class LevelTrapAsset : ScriptableObject
{
   public int id;
   public GameObject prefab; // Trap prefab to be used upon being placed

   /// <summary>
   /// Same timestamp-based id scheme as ItemAsset, assigned only when id is 0.
   /// </summary>
   public void GenerateID() {
      if (id == 0)
         id = (int)(Helpers.GetTimeStamp() - 1469839200);
   }
}

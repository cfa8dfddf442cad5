/*
 * Finds a unit asset by id with a linear scan; id 0 and unknown ids both return null.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "UnitsAssetList", menuName = "Items/UnitsAssetList")]
public class UnitsAssetList : ScriptableObject {
   public UnitAsset[] units;
  
   public UnitAsset Unit(int id)
   {
      if (id == 0)
         return null;
      
      for (int a = 0; a < units.Length; a++)
         if (units [a].id == id)
            return units [a];

      return null;
   }
}

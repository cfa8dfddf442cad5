using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-game gem counter; GoodsController writes the count as a plain integer.
/// </summary>
public class UI_Gems : MonoBehaviour
{
    public Text inGameGemCount;
}

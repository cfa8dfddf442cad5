using UnityEngine;

/// <summary>
/// Holder of the tutorial; nothing in the game asks anything of it yet.
/// </summary>
public class TutorialController : MonoBehaviour
{
}

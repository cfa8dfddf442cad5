using UnityEngine;
using DG.Tweening;

/// <summary>
/// The player's body sprites; a hit tints them all and fades them back to their own colours.
/// </summary>
public class PlayerSprite : MonoBehaviour
{
    SpriteRenderer[] sprites;
    Color[] colors;

    void Awake()
    {
        sprites = GetComponentsInChildren<SpriteRenderer>(true);
        colors = new Color[sprites.Length];
        for (int i = 0; i < sprites.Length; i++)
        {
            colors[i] = sprites[i].color;
        }
    }

    public void Flash()
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].DOKill();
            sprites[i].color = Color.red;
            sprites[i].DOColor(colors[i], 0.25f);
        }
    }
}

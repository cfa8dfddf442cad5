using UnityEngine;

/// <summary>
/// Something the character create screen offers: its title, its price in gems and its picture.
/// </summary>
public class CharacterCreateAsset : ScriptableObject
{
    public string title;

    public int gemValue;

    public Sprite sprite;

    public string Title
    {
        get { return GameController.instance.lang.Translate(title); }
    }
}

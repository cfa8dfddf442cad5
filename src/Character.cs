using System;

/// <summary>
/// A saved character: its name, its race (index in the character create list) and its level.
/// </summary>
[Serializable]
public class Character
{
    public string nickname;
    public int race;
    public int level;
}

using System;

/// <summary>
/// Two or three items that combine into a product with a chance of success in percent.
/// item3 and the required book may be null.
/// </summary>
[Serializable]
public class CombineRecipe
{
    public ItemAsset item1;
    public ItemAsset item2;
    public ItemAsset item3;

    public ItemAsset product;
    public int quantity = 1;

    public int success;

    public Sfx successSound = Sfx.combineSuccess;
    public Sfx failSound = Sfx.combineFail;

    public CombineTier tier;

    public ItemAsset requireBook;

    public ItemAsset RequireBook
    {
        get { return requireBook; }
    }
}

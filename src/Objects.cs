using UnityEngine;

/// <summary>
/// Base of every networked world object (resource node, trap, portal, trade stand, chest): finds
/// its sprite and collider in Awake and then runs Setup.
/// </summary>
public class Objects : Photon.MonoBehaviour
{
    public ItemAsset itemAsset;
    public int networkObjectId;
    public bool alive;
    public bool inited;

    protected SpriteRenderer sprite;
    protected Transform spriteTransform;
    protected Transform myTransform;
    protected Collider2D collider;

    void Awake()
    {
        myTransform = transform;
        sprite = GetComponentInChildren<SpriteRenderer>(true);
        if (sprite != null)
        {
            spriteTransform = sprite.transform;
        }
        collider = GetComponent<Collider2D>();
        Setup();
    }

    protected virtual void Setup()
    {
    }

    /// <summary>
    /// Only resource nodes can be harvested; anything else rejects the tool.
    /// </summary>
    public virtual bool Harvest(ItemAsset item)
    {
        return false;
    }

    public virtual void RPCTakeDamage(int dmg)
    {
    }

    /// <summary>
    /// Pooled objects go back to the pool of their item; others are just switched off.
    /// </summary>
    public virtual void Remove()
    {
        alive = false;
        if (itemAsset != null && itemAsset.prefab != null)
        {
            FastPoolManager.GetPool(itemAsset.id, itemAsset.prefab).FastDestroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns false when the hit destroyed the object.
    /// </summary>
    public virtual bool TakeHit(int dmg)
    {
        return true;
    }

    public virtual void Interact(ItemAsset item)
    {
    }
}

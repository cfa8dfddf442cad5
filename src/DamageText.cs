using UnityEngine;
using System.Collections;

/// <summary>
/// A pooled floating number: it rises for a moment over the spot it was given, then goes back to
/// the damage-text pool.
/// </summary>
public class DamageText : MonoBehaviour
{
    TextMesh text;
    Transform myTransform;

    void Awake()
    {
        myTransform = transform;
        text = GetComponentInChildren<TextMesh>(true);
    }

    void Update()
    {
        myTransform.position += Vector3.up * Time.deltaTime;
    }

    public void SetDamage(int amount, Transform target, bool critical, Vector3 pos)
    {
        Show(amount + (critical ? "!" : string.Empty), target, pos);
    }

    public void SetTrapDamage(int amount, Transform target, bool critical, Vector3 pos)
    {
        SetDamage(amount, target, critical, pos);
    }

    public void SetHeal(int amount, Transform target, bool critical, Vector3 pos)
    {
        Show("+" + amount, target, pos);
    }

    public void SetMana(int amount, Transform target, bool critical, Vector3 pos)
    {
        Show("+" + amount + " MP", target, pos);
    }

    /// <summary>
    /// A target, when given, places the number over it instead of at pos.
    /// </summary>
    void Show(string value, Transform target, Vector3 pos)
    {
        text.text = value;
        myTransform.position = target != null ? target.position : pos;
        StopAllCoroutines();
        StartCoroutine(ReturnToPool());
    }

    IEnumerator ReturnToPool()
    {
        yield return new WaitForSeconds(1f);
        FastPoolManager.GetPool(Definitions.kDmgTextPoolId, null, false).FastDestroy(gameObject);
    }
}

/*
 * Placed trap that lasts a fixed time and, at a set interval, heals the local player when within
 * four units, optionally restoring mana as well. Init registers it with the map and starts both
 * the lifetime and the interval coroutines. Clients other than the master start only the interval
 * coroutine from Start. When the lifetime ends it plays its death sound and optional effect, then
 * fades out before Remove.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;

public class LifeTimeTrap : Trap
{
    bool started;
    public bool manaHeal;

    protected override void Start()
    {
        base.Start();

        if (!PhotonNetwork.isMasterClient)
        {
            MovementEffects.Timing.RunCoroutine(_DoInterval(itemAsset.trapAttackInterval), GetInstanceID().ToString());
            GameController.instance.sound.PlaySfx(itemAsset.usedSound);
        }

    }

    public override void Init(int zone, bool left)
    {
        // Registers with the map directly rather than through base.Init, so zoneId and currentHP
        // are not assigned here.
        if (zone != -1)
        {
            GameController.instance.map.Zone(zone).AddSpawned(this);
        }
        else
        {
            GameController.instance.map.AddSpawned(this);
        }

        GameController.instance.sound.PlaySfx(itemAsset.usedSound);

        alive = true;
        sprite.color = Color.white;

        try
        {
            MovementEffects.Timing.RunCoroutine(_DieIn(itemAsset.trapLifeTime).CancelWith(gameObject), GetInstanceID().ToString());
        }
        catch (System.NullReferenceException)
        {
            // if start() hasnt been called yet
        }

        try
        {
            MovementEffects.Timing.RunCoroutine(_DoInterval(itemAsset.trapAttackInterval), GetInstanceID().ToString());
        }
        catch (System.NullReferenceException)
        {
            // if start() hasnt been called yet
        }
    }

    void Action()
    {
        if (playerOnMe)
        {
            GameController.instance.player.AddHP(itemAsset.trapDmg);

            if (manaHeal)
            {
                GameController.instance.player.AddMP(itemAsset.trapDmg);
            }
        }
    }

    IEnumerator<float> _DoInterval(float interval)
    {
        // alive is checked only before each wait, so one more Action can run after the trap dies.
        while (alive)
        {
            yield return MovementEffects.Timing.WaitForSeconds(interval);
            Action();
        }
    }

    IEnumerator<float> _DieIn(float life)
    {
        yield return MovementEffects.Timing.WaitForSeconds(life);

        GameController.instance.sound.PlaySfx(itemAsset.deadSound);

        if ((int)itemAsset.deathEffect > 10000)
        {
            GameObject eff = FastPoolManager.GetPool((int)itemAsset.deathEffect).FastInstantiate();
            eff.transform.position = myTransform.position;
        }

        sprite.DOFade(0, 0.5f).OnComplete(Remove);
    }

    bool playerOnMe
    {
        get
        {
            if (GameController.instance.player == null || myTransform == null)
            {
                return false;
            }

            // Squared distance against 16 means a radius of 4. For example, an offset of (3, 2)
            // gives 13 and counts as on the trap.
            if (Vector2.SqrMagnitude(GameController.instance.player.Position - myTransform.position) <= 16)
            {
                return true;
            }

            return false;
        }
    }
}

/*
 * Turret trap that gathers targets and, every two seconds on the owning client, fires one homing
 * missile at a random gathered target. Fire only queues a target. The Timer coroutine picks one
 * queued target, calls FireMissile and empties the queue, so targets must be reported again before
 * the next shot. LaunchMissile spends ammo, spawns the missile from a pool offline or through the
 * network online, and sets its homing parameters. Other clients mirror the ammo count through
 * RpcFireMissile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HousingMissle : GunTrap
{
    public GameObject[] offsets;
    bool canShoot;
    Vector3 launchPos;

    /// <summary>
    /// Targets queued by Fire since the last shot; duplicates are skipped and the list is cleared
    /// after each launch.
    /// </summary>
    List<GameObject> enemies = new List<GameObject>();

    protected override void Start()
    {
        base.Start();

        if (!photonView.isMine)
        {
            // Stopping first keeps a second Timer from running alongside one that was already
            // started.
            StopAllCoroutines();
            StartCoroutine(Timer());
        }
    }

    public override void Init(int zone, bool left)
    {
        base.Init(zone, left);

        StopAllCoroutines();
        StartCoroutine(Timer());
    }

    /// <summary>
    /// Loops forever, and non-owners wake every two seconds but do nothing. Random.Range with ints
    /// excludes the upper bound, so with 3 queued enemies it picks index 0, 1 or 2.
    /// </summary>
    IEnumerator Timer()
    {
        while (true)
        {
            yield return new WaitForSeconds(2);
            if (photonView.isMine)
            {
                if (enemies.Count > 0)
                {
                    FireMissile(enemies[Random.Range(0, enemies.Count)].gameObject);
                    enemies.Clear();
                }

                yield return null;
            }
        }
    }

    public void FireMissile(GameObject unit)
    {
        if (photonView.isMine && ammo > 0)
        {
            if (PhotonNetwork.offlineMode)
            {
                LaunchMissile(unit, false);
            }
            else
            {
                LaunchMissile(unit, true);
            }
        }
    }

    void LaunchMissile(GameObject unit, bool online)
    {
        // A target destroyed or deactivated since it was queued is skipped without spending ammo.
        if (unit != null && unit.activeInHierarchy)
        {
            ammo--;
            ammoText.text = ammo.ToString();

            launchPos = myTransform.position;
            launchPos.z = 0f;
            launchPos.y -= 0.5f;

            GameObject missile;
            if (!online)
            {
                missile = FastPoolManager.GetPool(itemAsset.ammo.id, itemAsset.ammo.prefab).FastInstantiate();
            }
            else
            {
                missile = PhotonNetwork.Instantiate(itemAsset.ammo.prefab.name, launchPos, Quaternion.identity, 0);
                photonView.RPC("RpcFireMissile", PhotonTargets.Others, new object[] { ammo });
            }

            GameController.instance.sound.PlaySfx(Sfx.missiles);

            missile.transform.position = launchPos;

            HomingMissle missileScript = missile.GetComponent<HomingMissle>();
            missileScript.target = RandomOffset;
            missileScript.mainTarget = unit;
            missileScript.kProportionalConst = 0.55f;
            missileScript.maxSpeed = 0.35f;
            missileScript.initialTargetChangeTimer = 0.5f;
            missileScript.isTrackingInitialTarget = true;
            missileScript.fuelAmount = 5;
        }
    }

    GameObject RandomOffset
    {
        get
        {
            // Picks index 0, 1 or 2, so offsets needs at least three entries.
            return offsets[Random.Range(0, 3)];
        }
    }

    public void RemoveUnit(GameObject unit)
    {
        enemies.Remove(unit);
    }

    public override void Fire(GameObject targ)
    {
        if (!enemies.Contains(targ))
        {
            enemies.Add(targ);
        }
    }

    [PunRPC]
    void RpcFireMissile(int ammo)
    {
        this.ammo = ammo;
        ammoText.text = ammo.ToString();
        GameController.instance.sound.PlaySfx(Sfx.missiles);
    }
}

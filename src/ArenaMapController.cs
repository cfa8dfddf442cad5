/*
 * Runs an arena zone. When a player-layer collider enters the trigger, the zone disables its
 * collider, builds the enemy list and starts two MEC coroutines tagged with this object's instance
 * ID. On the master client one spawns an enemy at a random spawn point every 2 to 5 seconds. The
 * other counts seconds until bossTime, then stops the spawn loop, shows the boss warning to all
 * players and spawns a boss five seconds later. Reset kills both coroutines by that tag and
 * re-enables the trigger.
 */
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class ArenaMapController : Zone {

	public Transform[] spawnPoints;

	private IEnumerator<float> gameLoop;
	private bool started;
	private Collider2D _collider;

    /// <summary>
    /// Seconds the master client must count before the boss, here three minutes.
    /// </summary>
    private int bossTime = 180;
	protected override void Setup () {
		_collider = GetComponent<Collider2D>();
	}

	public override void Reset () {
		base.Reset();
		_collider.enabled = true;
		Timing.KillCoroutines ( GetInstanceID ().ToString() );

	}

	public void StartArena () {
		started = true;
		_collider.enabled = false;
		GenerateEnemyList();

		// The handle is kept so _BossWait can kill only the spawn loop.
		gameLoop = Timing.RunCoroutine ( _ArenaLoop(),GetInstanceID ().ToString() );
		Timing.RunCoroutine ( _BossWait(), GetInstanceID ().ToString() );
	}

	IEnumerator<float> _ArenaLoop(){
		while (true) {
			if(PhotonNetwork.isMasterClient){
				yield return Timing.WaitForSeconds (Random.Range (2, 6));
				SpawnUnits ();
			} else {
				// Non-master clients spawn nothing and simply check again every 5 seconds, so a
				// client that becomes master takes over the loop.
				yield return Timing.WaitForSeconds(5f);
			}
			
		}
	}

	IEnumerator<float> _BossWait () {
		int timer = 0;
		while (true) {
			if (PhotonNetwork.isMasterClient) {
				yield return Timing.WaitForSeconds(1f);
				timer++;
				if(timer >= bossTime){
					Timing.KillCoroutines(gameLoop);
					GameController.instance.hud.message.Show(Definitions.kImminentBoss, true);
					if (!PhotonNetwork.offlineMode) {
						photonView.RPC("RpcShowBossMessage", PhotonTargets.Others);
					}

					yield return Timing.WaitForSeconds (5);

					SpawnBoss();
					break;
				}
			} else {
				yield return Timing.WaitForSeconds(5f);
			}
			
		}
	}

	public override void StartedReset () {
		// Allows StartArena to run again; the trigger collider itself comes back only through
		// Reset.
		started = false;
	}

	[PunRPC]
	void RpcShowBossMessage () {
		GameController.instance.hud.message.Show(Definitions.kImminentBoss, true);
	}

    private void SpawnUnits()
    {
        // The local position of a random spawn point is passed to AddEnemy as x and y.
        Vector3 spawnPos = spawnPoints[Random.Range(0, spawnPoints.Length)].localPosition;
        AddEnemy(spawnPos.x, spawnPos.y);
    }

	private void SpawnBoss () {
        Vector3 spawnPos = spawnPoints[Random.Range(0, spawnPoints.Length)].localPosition;
		AddEnemy(spawnPos.x, spawnPos.y, enemyList.boss[Random.Range(0, enemyList.boss.Length  )]);
	}

	void OnTriggerEnter2D (Collider2D col) {
		if (col.gameObject.layer == Definitions.kPlayerLayer && !started) {
			StartArena();
		}
	}
}

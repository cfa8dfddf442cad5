/*
 * Drives a player's weapon hit box. Equipping sets its offset and size, and facing mirrors them.
 * Each swing opens the collider for a short window, and ammo weapons also fire a bullet or cast an
 * effect across the network. Only the owning client acts on a swing; other clients just play the
 * swing sound, and a trigger not marked real forwards swings to its linked trigger. Contacts are
 * routed by component and layer to harvesting, damage, NPC talk or object interaction.
 */
using UnityEngine;
using System.Collections;
using MovementEffects;

public class WeaponTrigger : MonoBehaviour {

	[SerializeField] private new Collider2D collider;
	[SerializeField] private SpriteRenderer sprite;

	public WeaponTrigger trigger;
	public bool real;

	PhotonView photonView;
	PlayerController player;
	Transform myTransform;
	Vector2 baseTrans;
	Vector2 baseCol;
	Vector2 baseTransFlip;
	Vector2 baseColFlip;
	ItemAsset weapon;

	void Awake() {
		collider.enabled = false;
		myTransform = transform;
		photonView = GetComponent<PhotonView>();
		player = GetComponentInParent<PlayerController>();
	}

	/// <summary>
	/// A weapon with no ammo item always passes. Otherwise one unit is removed, or a message naming
	/// the ammo is shown and the shot is refused.
	/// </summary>
	public bool ConsumeAmmo() {
		if (weapon.ammoLookup != null) {
			if (GameController.instance.hud.inventory.HaveItems(weapon.ammoLookup.id, 1)) {
				GameController.instance.hud.inventory.RemoveItems(weapon.ammoLookup.id, 1);
				return true;
			} else {
				GameController.instance.hud.message.Show(GameController.instance.lang.Translate(Definitions.kOutOfAmmoCustom).Replace("%s", weapon.ammoLookup.Title), false);
				return false;
			}
		} else {
			return true;
		}
	}

	public void Swing() {
		if (player.PhotonView.isMine && !player.SwitchWeaponDelay) {
			if (real) {
				if (weapon != null) {
					if (weapon.ammo != null) {
						// MP is checked before ammo is taken, so a player short of MP keeps their
						// ammo, and MP is spent only after the ammo is removed.
						if (player.Stats.currentMP >= weapon.mpUse && ConsumeAmmo() && player.UseMp(weapon.mpUse)) {
							if (weapon.castMagic > 0) {
								CastMagic();
							} else {
								if (PhotonNetwork.offlineMode) {
									GameObject bullet = FastPoolManager.GetPool(weapon.ammo.id, weapon.ammo.prefab, true).FastInstantiate();
									// Direction index is 0 when facing left and 1 otherwise; bonus
									// magic damage is the player's plus the weapon's.
									bullet.GetComponent<Ammo>().Shoot(player.Left ? 0 : 1, myTransform.position, player.Stats.ExtraMDamageValue + weapon.ExtraMagicAtk);
								} else {
									// The bullet is spawned here at once, and the RPC to Others
									// spawns it on each remote client, so each client spawns it
									// once.
									RpcFireBullet(weapon.ammo.id, player.Left, myTransform.position, player.Stats.ExtraMDamageValue + weapon.ExtraMagicAtk);
									photonView.RPC("RpcFireBullet", PhotonTargets.Others, weapon.ammo.id, player.Left, myTransform.position, player.Stats.ExtraMDamageValue + weapon.ExtraMagicAtk);
								}
							}
						}
					} else {
						GameController.instance.sound.PlaySfx(weapon.swingSound);
					}
				}
				collider.enabled = false;
				// Killing coroutines tagged with this instance id restarts the hit window instead
				// of running two, and no other trigger's window is affected.
				Timing.KillCoroutines(GetInstanceID().ToString());
				Timing.RunCoroutine(_Swing().CancelWith(gameObject), GetInstanceID().ToString());
			} else {
				trigger.Swing();
			}
		} else {
			if (player.EquippedWeapon != null) {
				GameController.instance.sound.PlaySfx(player.EquippedWeapon.swingSound);
			}
		}
	}

	void CastMagic() {
		if (PhotonNetwork.offlineMode) {
			RpcCastMagic(myTransform.position);
		} else {
			photonView.RPC("RpcCastMagic", PhotonTargets.All, myTransform.position);
		}
	}

	[PunRPC] void RpcCastMagic(Vector3 pos) {
		// castMagic is used as the pool id of the effect, which is fetched with no prefab.
		GameObject fx = FastPoolManager.GetPool((int)weapon.castMagic, null, false).FastInstantiate();
		fx.transform.position = pos;
	}

	[PunRPC] void RpcFireBullet(int ammoId, bool left, Vector3 pos, int extraDmg) {
		ItemAsset itemLookup = GameController.instance.itemList.Item(ammoId);
		GameObject bullet = FastPoolManager.GetPool(itemLookup.id, itemLookup.prefab, true).FastInstantiate();
		bullet.GetComponent<Ammo>().Shoot(left ? 0 : 1, pos, extraDmg);
	}

	public ItemAsset Weapon {
		get { return weapon; }
		set { weapon = value; }
	}

	public void Equip(ItemAsset item) {
		weapon = item;
		if (item != null) {
			baseTrans = item.transPos;
			baseCol = item.colliderPos;
			baseTransFlip = baseTrans;
			baseColFlip = baseCol;
			// Mirrored offsets negate only x: transPos (0.5, 0.2) becomes (-0.5, 0.2) when facing
			// left.
			baseTransFlip.x *= -1;
			baseColFlip.x *= -1;
			((BoxCollider2D)collider).size = item.colliderSize;
			Direction();
		} else {
			// With no weapon, the trigger sits at the player's origin.
			baseTrans = Vector2.zero;
			baseTransFlip = Vector2.zero;
			baseCol = Vector2.zero;
			baseColFlip = Vector2.zero;
			Direction();
		}
	}

	public void Direction() {
		if (player.Left) {
			myTransform.localPosition = (Vector3)baseTransFlip;
			collider.offset = baseColFlip;
		} else {
			myTransform.localPosition = (Vector3)baseTrans;
			collider.offset = baseCol;
		}
	}

	/// <summary>
	/// The collider is live for 0.06 seconds per swing.
	/// </summary>
	System.Collections.Generic.IEnumerator<float> _Swing() {
		collider.enabled = true;
		yield return Timing.WaitForSeconds(0.06f);
		collider.enabled = false;
	}

	void OnTriggerEnter2D(Collider2D col) {
		Resource resource = col.GetComponent<Resource>();
		// Resources are harvested even without a weapon, using the player's equipped weapon rather
		// than this trigger's.
		if (resource != null) {
			resource.Harvest(player.EquippedWeapon);
		} else if (weapon != null) {
			if (col.gameObject.layer == Definitions.kEnemyLayer) {
				// Weapons with zero minimum damage never hurt enemies.
				if (weapon.minDamage == 0) {
					return;
				}
				int damage = WeaponDamage;
				// Damage is applied offline, or online only by the owning client's copy, so a hit
				// counts once; a hit above 2000 also calls goods.ManWTF.
				if (PhotonNetwork.offlineMode) {
					if (damage > 2000) {
						GameController.instance.goods.ManWTF();
					}
					col.GetComponent<Unit>().TakeDamage(damage, weapon.knockbackMultiplier, false);
				} else if (photonView.isMine) {
					if (damage > 2000) {
						GameController.instance.goods.ManWTF();
					}
					col.GetComponent<Unit>().TakeDamage(damage, weapon.knockbackMultiplier, false);
				}
			} else if (col.gameObject.layer == Definitions.kNPCLayer) {
				GameController.instance.hud.attackButton.Up();
				col.GetComponent<Npc>().Talk();
			} else if (col.gameObject.layer == Definitions.kBlockTrap) {
				GameController.instance.hud.attackButton.Up();
				col.GetComponent<Objects>().Interact(weapon);
			} else {
				// Any other object with an Objects component takes the weapon's damage.
				Objects obj = col.GetComponent<Objects>();
				if (obj != null) {
					obj.TakeHit(WeaponDamage);
				}
			}
		} else if (col.gameObject.layer == Definitions.kNPCLayer) {
			GameController.instance.hud.attackButton.Up();
			col.GetComponent<Npc>().Talk();
		} else if (col.gameObject.layer == Definitions.kInteractableLayer) {
			GameController.instance.hud.attackButton.Up();
			col.GetComponent<Objects>().TakeHit(0);
		} else if (col.gameObject.layer == Definitions.kBlockTrap) {
			GameController.instance.hud.attackButton.Up();
			col.GetComponent<Objects>().Interact(weapon);
		}
	}

	int WeaponDamage {
		// Weapon Damage 40 plus a player bonus of 15 gives 55.
		get { return weapon.Damage + player.Stats.ExtraDamageValue; }
	}
}

/*
 * A harvestable world node whose hit points tools wear down, kept in step over Photon through its
 * owning Zone. Init resets the node for reuse, and Harvest checks tool type and level before
 * calling TakeDamage. Online, TakeDamage applies the hit locally and forwards it to other clients
 * through the zone's PhotonView. RPCTakeDamage runs the same damage path on every client. At zero
 * hp only the master client drops loot, and Remove unregisters the node from the zone and fades
 * the sprite before the base removal.
 */
using UnityEngine;
using DG.Tweening;

public class Resource : Objects
{
	public int currentHp;

	public Zone myZone;

	protected override void Setup()
	{
		sprite.sprite = itemAsset.sprite;
	}

	/// <summary>
	/// A non-null sprite argument overrides the asset's sprite. Depth is always set to -5
	/// regardless of the x and y passed.
	/// </summary>
	public virtual void Init(float x, float y, Sprite sprite = null)
	{
		inited = true;
		this.sprite.color = Color.white;
		if (sprite != null) {
			this.sprite.sprite = sprite;
		}
		// flip
		if (itemAsset.canFlip) {
			this.sprite.flipX = Random.Range(0, 2) == 1;
		}

		myTransform.localPosition = new Vector3(x, y, -5f);
		currentHp = itemAsset.maxhp;
		this.alive = true;
		this.collider.enabled = true;
	}

	/// <summary>
	/// Returns true only while the node survives the hit. Example: hp 3 and tool damage 3 gives hp
	/// 0, the node dies and Harvest returns false. A wrong tool or a dead node also returns false,
	/// and a too-low tool level shows a HUD message and returns false.
	/// </summary>
	public override bool Harvest(ItemAsset item)
	{
		if (alive && (item != null) && item.type == itemAsset.toolType) {
			if (item.toolLevel >= itemAsset.minLevelReq) {
				TakeDamage(item.toolDamage);
				if (currentHp <= 0) {
					alive = false;
					return false;
				}
				return true;
			} else {
				GameController.instance.hud.message.Show(Definitions.kNeedBetterEquipement, true);
				return false;
			}
		} else {
			return false;
		}	
	}

	protected virtual void TakeDamage(int dmg = 1)
	{
		// Offline skips the alive check and sends no RPC, applying the damage directly.
		if (PhotonNetwork.offlineMode) {
			RPCTakeDamage(dmg);
			return;
		}
		if (!alive) {
			return;
		}
		RPCTakeDamage(dmg);
		myZone.PhotonView.RPC("RPCNodeTakeDamage", PhotonTargets.Others, networkObjectId, dmg);
	}

	public override void RPCTakeDamage(int dmg)
	{
		GameController.instance.sound.PlaySfx(itemAsset.hitSound);
		currentHp -= dmg;
		spriteTransform.DOShakePosition(0.25f, 0.25f, 10, 90f, false);
		// Checking alive first means a second hit on a node already at zero does not drop loot or
		// remove it twice.
		if (alive && gameObject.activeInHierarchy && currentHp <= 0) {
			alive = false;
			if (PhotonNetwork.isMasterClient && !NetworkManager.resumeWipe) {
				Drop();
			}
			Remove();
		}
	}

	protected void Drop()
	{
		// The integer Random.Range excludes its upper bound, hence the +1. For example, min 1 and
		// max 3 yields 1, 2 or 3.
		int dropAmount = Random.Range(itemAsset.minDrop, itemAsset.maxDrop + 1);
		if (dropAmount > 0 && (itemAsset.drops != null)) {
			itemAsset.drops.lootTable.rdsCount = dropAmount;
			foreach (var item in itemAsset.drops.lootTable.rdsResult) {
				var loot = item as RDSItem;
				if (loot.ItemAssetId.prefab != null) {
					GameController.instance.dropManager.DropItem(
						myTransform.position,
						Random.Range(-150, 150),
						Random.Range(200, 250),
						loot.ItemAssetId,
						1,
						myZone.zoneAsset.zoneId,
						false
					);
				}
			}
		}
	}

	public override void Remove()
	{
		myZone.RemoveNetworkObject(networkObjectId);
		GameController.instance.sound.PlaySfx(itemAsset.deadSound);
		this.alive = false;
		this.collider.enabled = false;
		// The base removal runs only after the 0.5 s fade completes.
		sprite.DOFade(0f, 0.5f).OnComplete(base.Remove);
	}

	void OnEnable()
	{
		alive = true;
	}

	void OnDisable()
	{
		// Killing the tweens stops them from running on a disabled, pooled object.
		sprite.DOKill();
		spriteTransform.DOKill();
	}
}

/*
 * A portal that moves the local player into or out of a zone. When the local player's collider
 * enters or leaves the trigger, usable and the title are toggled. TakeHit then exits or enters the
 * zone, called either from the trigger when isTriggerEnter is set or from elsewhere. Entering
 * checks a quest block and inventory limits, may close the portal, initialises the target zone,
 * and saves when fromZone is -1. EnableTeleporter opens or closes the portal locally when offline,
 * broadcasts it from the master client, and on other clients acts only with force.
 */
using UnityEngine;
using DG.Tweening;

public class Teleporter : Objects
{
	public Transform destination;
	public bool exit;
	public ZoneAsset zoneAsset;
	//Enable on Trigger
	public TMPro.TextMeshPro title;
	public DeathEffect enableEffect;
	public bool isTriggerEnter;
	//Do not use with not zone objects
	bool usable;
	public bool useCurrentZoneForExit;
	public Sfx sfx;
	public int fromZone = -1;

	public void Reset()
	{
		RPCEnableTeleporter(false);
	}

	void Start()
	{
		title.gameObject.SetActive(false);
		if (zoneAsset != null) {
			sprite.sprite = zoneAsset.portalSprite;
			title.text = GameController.instance.lang.Translate(zoneAsset.zoneTitle);
		}
	}

	public override bool TakeHit(int hit)
	{
		if (usable) {
			// Exit portals always leave; other portals enter only when the zone id is not -1.
			if (exit) {
				ExitZone(isTriggerEnter);
			} else if (zoneAsset.zoneId != -1) {
				EnterZone(isTriggerEnter);
			}
		}
		// Returns true whether or not the portal was used.
		return true;
	}

	void ExitZone(bool isTriggerEnter)
	{
		if (useCurrentZoneForExit) {
			// Zone methods receive the inverse of isTriggerEnter.
			GameController.instance.map.CurrentZone.ExitZone(!isTriggerEnter);
		} else {
			GameController.instance.map.Zone(fromZone).ExitZone(!isTriggerEnter);
		}
		// closeOnUse applies only to portals whose fromZone is -1.
		if (fromZone == -1 && zoneAsset.closeOnUse) {
			RPCEnableTeleporter(false);
		}
	}

	void EnterZone(bool isTriggerEnter)
	{
		// Offline only: an owner NPC with a quest blocks entry without any message.
		if (PhotonNetwork.offlineMode && (zoneAsset.npcOwner != null) && zoneAsset.npcOwner.HasQuest()) {
			return;
		}
		if (zoneAsset.EighItemsMax || zoneAsset.OneItemMax) {
			// A zone with either limit must pass ItemCountUnder with 8 or 1. Otherwise the owner
			// NPC's error dialog is shown, so such zones need an npcOwner.
			int count = zoneAsset.EighItemsMax ? 8 : 1;
			if (!GameController.instance.hud.inventory.ItemCountUnder(count)) {
				GameController.instance.hud.conversation.Show(zoneAsset.npcOwner.dialogAnim, GameController.instance.lang.Translate(zoneAsset.npcOwner.npcName), zoneAsset.npcOwner.errorDialog, null);
				return;
			}
		}
		if (fromZone == -1 && zoneAsset.closeOnUse) {
			RPCEnableTeleporter(false);
		}
		GameController.instance.map.Zone(zoneAsset.zoneId).Init(!isTriggerEnter);
		if (fromZone == -1) {
			GameController.instance.Save();
		}
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		// isMine restricts the reaction to the local player's own character.
		if ((col.gameObject.layer == Definitions.kPlayerLayer && col.GetComponent<PlayerController>().PhotonView.isMine)) {
			usable = true;
			title.gameObject.SetActive(true);
			if (isTriggerEnter) {
				TakeHit(1);
			}
		}
	}

	void OnTriggerExit2D(Collider2D col)
	{
		//Sometimes this can be disabled
		if ((col.gameObject.layer == Definitions.kPlayerLayer && col.GetComponent<PlayerController>().PhotonView.isMine)) {
			usable = false;
			title.gameObject.SetActive(false);
		}
	}

	public void EnableTeleporter(bool enable, bool force = false)
	{
		if (PhotonNetwork.offlineMode) {
			RPCEnableTeleporter(enable);
		} else if (PhotonNetwork.isMasterClient) {
			photonView.RPC("RPCEnableTeleporter", PhotonTargets.All, enable);
		} else if (force) {
			RPCEnableTeleporter(enable);
		}
	}

	public bool Enabled { get { return collider.enabled; } }

	[PunRPC]
	public void RPCEnableTeleporter(bool enable)
	{
		collider.enabled = enable;
		if (enable) {
			sprite.enabled = enable;
			// Alpha is set to 0 instantly, then the sprite fades in over 1 s.
			sprite.DOFade(0f, 0f);
			sprite.DOFade(1f, 1f);
			GameController.instance.sound.PlaySfx(Sfx.portalOpen);
			// death sprite
			if ((int)enableEffect > 10000) {
				var go = FastPoolManager.GetPool((int)enableEffect).FastInstantiate();
				Vector3 pos = myTransform.position;
				pos.y += 0.5f;
				go.transform.position = pos;
			}
			title.gameObject.SetActive(true);
			if (zoneAsset.arena) {
				// Opening an arena portal also calls StartedReset on its zone.
				GameController.instance.map.Zone(zoneAsset.zoneId).StartedReset();
			}
		} else {
			sprite.enabled = enable;
			title.gameObject.SetActive(false);
		}
	}
}

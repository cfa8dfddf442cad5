/*
 * Runs one player's trade stall. A stall holds one item stack with a coin price, is saved locally,
 * and is mirrored to other clients over Photon RPCs. The node that is first among its siblings is
 * the local player's own stall. Only that node saves, loads and posts content; the other nodes
 * show remote offers that arrive through the trade controller's FindAndLoad and FindAndClear. A
 * purchase is a handshake: the buyer pays first and asks the owner, and the owner locks its stall
 * and either reports the sale or refunds the buyer. A broadcast then gives the item to the buyer
 * and clears the stall on every other client, and the owner's stall holds the coins until looted.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using MovementEffects;

public class TradeNode : Objects {

	[SerializeField] private TextMesh playerName;
	[SerializeField] private TextMesh cost;
	[SerializeField] private TextMesh qty;
	[SerializeField] private SpriteRenderer itemIcon;
	[SerializeField] private TextMesh itemName;

	/// <summary>
	/// Item stack state. itemID -1 means nothing is listed, and the coin currency id means the
	/// stall holds sale proceeds.
	/// </summary>
	ObscuredInt itemQty = 0;
	ObscuredInt itemID = -1;
	ObscuredInt itemPrice = 0;
	PhotonPlayer owner;
	/// <summary>
	/// locked is set while a sale is being settled and blocks both Loot and further CanTrade calls;
	/// canBuy throttles this client's purchase requests.
	/// </summary>
	bool locked = false;
	bool canBuy = true;

	protected override void Setup() {
		Clear();
	}

	void Start() {
		if (Mine) {
			Load();
		}
	}

	/// <summary>
	/// True for the local player's own stall, which is the first child of its parent.
	/// </summary>
	bool Mine {
		get { return myTransform.GetSiblingIndex() == 0; }
	}

	void Save() {
		if (Mine) {
			// Stored in the order qty, id, price; Load reads them in that order and reorders them
			// for LoadItem.
			int[] data = new int[3] { itemQty, itemID, itemPrice };
			ES2.Save(data, Definitions.m_CharacterSavePath + "&tag=tradeNode");
		}
	}

	void Delete() {
		if (Mine) {
			ES2.Delete(Definitions.m_CharacterSavePath + "&tag=tradeNode");
		}
	}

	void Load() {
		if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=tradeNode")) {
			int[] data = new int[3];
			data = ES2.LoadArray<int>(Definitions.m_CharacterSavePath + "&tag=tradeNode");
			// rpc is true, so a restored item that is not coins is also announced to all clients.
			LoadItem(data[1], data[0], data[2], true);
		}
	}

	public void SetName() {
		if (!PhotonNetwork.offlineMode) {
			playerName.text = GameController.instance.hero.nickname;
		}
	}

	public PhotonPlayer Owner {
		get { return owner; }
	}

	public void SetOwner(PhotonPlayer player) {
		owner = player;
		if (player == null) {
			playerName.text = string.Empty;
			Clear();
		} else {
			playerName.text = player.name;
		}
	}

	[PunRPC] void RpcSetOwner(PhotonPlayer owner) {
		this.owner = owner;
	}

	public override void Interact(ItemAsset item) {
		// Returns without acting while any of the three GameController guards is set.
		if (GameController.instance.Hacker() || GameController.UFO || GameController.TradeLock) {
			return;
		}
		if (PhotonNetwork.offlineMode) {
			if (Empty && itemID != GameController.instance.coinCurrency.id) {
				return;
			}
			if (Mine) {
				Loot();
			}
		} else {
			// Online, the owner either opens the trade panel when nothing is listed or takes back
			// what is there, coins from a sale included; anyone else clicking the stall tries to
			// buy.
			if (Mine) {
				if (Empty && itemID != GameController.instance.coinCurrency.id) {
					ShowLoad();
				} else {
					Loot();
					ValController.instance.ResetCounter();
				}
			} else {
				Buy();
			}

		}
	}

	void Buy() {
		if (!Empty) {
			ItemAsset curr = GameController.instance.itemList.Item(itemID);
			if (curr != null && curr.prefab != null) {
				// The buyer needs the full price in coins plus at least one free slot, so the item
				// has room when RpcCanSellItem delivers it.
				if (GameController.instance.hud.inventory.HaveItems(GameController.instance.coinCurrency.id, itemPrice)) {
					if (canBuy && GameController.instance.hud.inventory.EmptySlotsOver(1)) {
						// Coins leave the buyer's inventory before the owner answers, and
						// RpcNotSold refunds them if the owner refuses. The two-second delay
						// blocks repeat requests from this client meanwhile.
						Timing.RunCoroutine(_BuyDelay());
						PreRemovePrice(itemPrice);
						DoBuyItems();
					}
				} else {
					GameController.instance.hud.message.Show(Definitions.kNotEnoughtCoins, true);
				}
			}
		}
	}

	System.Collections.Generic.IEnumerator<float> _BuyDelay() {
		canBuy = false;
		yield return Timing.WaitForSeconds(2f);
		canBuy = true;
	}

	void PreRemovePrice(int price) {
		GameController.instance.hud.inventory.RemoveItems(GameController.instance.coinCurrency.id, itemPrice);
		GameController.instance.Save();
	}

	[PunRPC] void RpcNotSold(PhotonPlayer player) {
		// The refund uses this client's copy of the stall's price at the moment the refusal
		// arrives.
		GameController.instance.hud.inventory.AddToInventory(GameController.instance.coinCurrency, itemPrice, true);
		GameController.instance.Save();
	}

	void Loot() {
		if (!locked) {
			// Coins pass this check even though Empty counts them as empty, so proceeds can be
			// collected.
			if (Empty && itemID != GameController.instance.coinCurrency.id) {
				return;
			}
			ItemAsset curr = GameController.instance.itemList.Item(itemID);
			if (curr != null && curr.prefab != null) {
				// The node is cleared, its save entry deleted and other clients told through
				// RpcClear only when the whole stack fits.
				if (GameController.instance.hud.inventory.AddToInventory(curr, itemQty, false)) {
					Clear();
					Delete();
					GameController.instance.SaveNoSync();
					ValController.instance.ResetCounter();
					if (Mine) {
						photonView.RPC("RpcClear", PhotonTargets.All, PhotonNetwork.player);
					}
				} else {
					GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
				}
			}
		}
	}

	[PunRPC] void RpcClearSold(PhotonPlayer player, PhotonPlayer buyer) {
		// Runs on every client except the seller. Only the buyer moves the item from its copy of
		// the seller's stall into its inventory, and then every client clears that stall.
		if (buyer.userId == PhotonNetwork.player.userId) {
			for (int i = 0; i < GameController.instance.trade.nodes.Length; i++) {
				if (GameController.instance.trade.nodes[i] != null && GameController.instance.trade.nodes[i].Owner == player) {
					GameController.instance.trade.nodes[i].RpcCanSellItem();
				}
			}
		}
		GameController.instance.trade.FindAndClear(player);
	}

	[PunRPC] void RpcClear(PhotonPlayer player) {
		GameController.instance.trade.FindAndClear(player);
	}

	void DoBuyItems() {
		photonView.RPC("RpcRequestTradeNode", owner, PhotonNetwork.player);
	}

	[PunRPC] void RpcRequestTradeNode(PhotonPlayer from) {
		Timing.RunCoroutine(_Wait(from));
	}

	System.Collections.Generic.IEnumerator<float> _Wait(PhotonPlayer from) {
		// A short random pause comes first. CanTrade on the owner's stall then admits one buyer
		// and locks out the others for five seconds, and those others are refunded through
		// RpcNotSold.
		yield return Timing.WaitForSeconds(Random.Range(0.1f, 0.25f));
		if (GameController.instance.myTradeNode.CanTrade()) {
			// Called directly rather than as an RPC, because this code already runs on the owner.
			RpcSoldItem(from);
		} else {
			photonView.RPC("RpcNotSold", from, PhotonNetwork.player);
		}
	}

	public bool CanTrade() {
		// Empty or already locked stalls refuse; a success starts the five-second lock.
		if (!Empty && !locked) {
			locked = true;
			StartCoroutine(_Unlock());
			return true;
		}
		return false;
	}

	IEnumerator _Unlock() {
		yield return new WaitForSeconds(5.0f);
		locked = false;
	}

	[PunRPC] void RpcCanSellItem() {
		if (!Empty) {
			ItemAsset itemLookup = GameController.instance.itemList.Item(itemID);
			// The buyer's copy is cleared only when the stack fit into the inventory.
			if (GameController.instance.hud.inventory.AddToInventory(itemLookup, itemQty, false)) {
				Clear();
				GameController.instance.SaveNoSync();
			}
		}
	}

	[PunRPC] void RpcSoldItem(PhotonPlayer buyer) {
		GameController.instance.myTradeNode.ItemSold(buyer);
	}

	void ItemSold(PhotonPlayer buyer) {
		// The stall turns into coins. Its current item is not coins, so LoadItem replaces both
		// price and quantity with itemPrice: a 50-coin sale leaves price 50 and qty 50. rpc is
		// false, and RpcClearSold clears the stall on other clients instead.
		if (itemID != -1) {
			locked = true;
			for (int i = 0; i < PhotonNetwork.otherPlayers.Length; i++) {
				if (PhotonNetwork.otherPlayers[i] == buyer) {
					LogTradedItem(PhotonNetwork.otherPlayers[i].userId);
					LoadItem(GameController.instance.coinCurrency.id, itemPrice, itemPrice, false);
					photonView.RPC("RpcClearSold", PhotonTargets.Others, PhotonNetwork.player, buyer);
				}
			}
		}
	}

	void LogTradedItem(string soldTo) {
		StartCoroutine(_TrackTraded(GameController.instance.uid, soldTo, itemID, itemQty, itemPrice));
	}

	IEnumerator _TrackTraded(string from, string to, int id, int qty, int price) {
		string url = "https://trade-log.example/app/psg2traded.php";
		WWWForm form = new WWWForm();
		form.AddField("from", from);
		form.AddField("to", to);
		form.AddField("id", id);
		form.AddField("qty", qty);
		form.AddField("price", price);
		WWW hs_get = new WWW(url, form);
		yield return hs_get;
		if (hs_get.error != null) {
			yield return null;
		} else {
			// The response text is compared with a fixed string, and a match disconnects the local
			// player.
			bool ban = hs_get.text == "404";
			if (ban) {
				GameController.instance.networkManager.Disconnect();
			}
			yield return null;
		}
		hs_get.Dispose();
	}

	public void LoadItem(int id, int qty, int cost, bool rpc = true) {
		if (!Mine) {
			return;
		}
		ItemAsset obj = GameController.instance.itemList.Item(id);
		if (obj != null && obj.prefab != null) {
			// Checks the content before it is replaced. If the stall already holds coins, cost is
			// added to the stored price and quantity becomes 1: 50 held plus cost 30 gives 80.
			// Otherwise price and quantity are overwritten.
			if (itemID == GameController.instance.coinCurrency.id) {
				itemPrice += cost;
				itemQty = 1;
			} else {
				itemPrice = cost;
				itemQty = qty;
			}

			itemID = id;
			itemIcon.sprite = obj.sprite;
			itemIcon.enabled = true;
			this.cost.text = cost.ToString();
			this.qty.text = "x " + qty;
			itemName.text = obj.Title;
			Save();
			GameController.instance.SaveNoSync();
			// Coin holdings are never broadcast, so other clients only see such a stall as
			// cleared.
			if (rpc && !PhotonNetwork.offlineMode && id != GameController.instance.coinCurrency.id) {
				photonView.RPC("RpcLoadItem", PhotonTargets.All, PhotonNetwork.player, cost, qty, id);
			}
		}
	}

	/// <summary>
	/// Rebroadcasts the local stall to all clients; the overload below answers a single player who
	/// asked through LoadItemContent.
	/// </summary>
	public void PostMyContent() {
		if (!Empty && Mine) {
			int price = itemPrice;
			int quantity = itemQty;
			int id = itemID;
			photonView.RPC("RpcLoadItem", PhotonTargets.All, PhotonNetwork.player, price, quantity, id);
		}
	}

	public void LoadItemContent() {
		// Asks this stall's owner to send its content to this client only.
		photonView.RPC("RpcLoadItemContent", owner, PhotonNetwork.player);
	}

	[PunRPC] void RpcLoadItemContent(PhotonPlayer player) {
		GameController.instance.myTradeNode.PostMyContent(player);
	}

	public void PostMyContent(PhotonPlayer player) {
		if (!Empty && Mine) {
			int price = itemPrice;
			int quantity = itemQty;
			int id = itemID;
			photonView.RPC("RpcLoadItem", player, PhotonNetwork.player, price, quantity, id);
		}
	}

	/// <summary>
	/// Applies a remote offer to a node without saving it; an id of -1 clears the node instead.
	/// </summary>
	public void LoadNetworkItem(int id, int qty, int cost) {
		if (id == -1) {
			Clear();
			return;
		}
		this.cost.text = cost.ToString();
		this.qty.text = "x " + qty;
		itemPrice = cost;
		itemQty = qty;
		itemID = id;
		ItemAsset loadItem = GameController.instance.itemList.Item(id);
		itemName.text = loadItem.Title;
		itemIcon.sprite = loadItem.sprite;
		itemIcon.enabled = true;
	}

	[PunRPC] void RpcLoadItem(PhotonPlayer player, int price, int qty, int id) {
		GameController.instance.trade.FindAndLoad(player, id, price, qty);
	}

	public void RequestAllTrades(PhotonPlayer requester) {
		// Unlike PostMyContent, this does not require Mine.
		if (!Empty) {
			int price = itemPrice;
			int quantity = itemQty;
			int id = itemID;
			photonView.RPC("RpcLoadItem", requester, PhotonNetwork.player, price, quantity, id);
		}
	}

	void ShowLoad() {
		GameController.instance.hud.ShowTrade();
	}

	public bool Locked {
		get { return locked; }
	}

	/// <summary>
	/// A stall holding only coins counts as empty to buyers and to CanTrade.
	/// </summary>
	public bool Empty {
		get { return itemID == -1 || itemID == GameController.instance.coinCurrency.id; }
	}

	/// <summary>
	/// Resets the item but leaves itemPrice unchanged; the owner's name label is blanked only in
	/// offline mode.
	/// </summary>
	void Clear() {
		itemIcon.enabled = false;
		itemQty = 0;
		itemID = -1;
		cost.text = string.Empty;
		qty.text = string.Empty;
		itemName.text = string.Empty;
		if (PhotonNetwork.offlineMode) {
			playerName.text = string.Empty;
		}
		locked = false;
	}
}

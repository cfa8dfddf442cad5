/*
 * Drives one networked player avatar: local input, physics movement, combat, equipment, resources,
 * death, resurrection and Photon sync, plus the remote copies of other players. On the owning
 * client, Update turns the m_Left/m_Right/m_AttackDown input fields into movement and attacks and
 * sends animator changes to others by RPC. Equipment is written into the shared heroProperties
 * table and published as player custom properties, which remote copies read back in the
 * Update*Sprite methods. Death runs Dead, then CheckForPlayersDeath, then RpcDead, then a delayed
 * arena or game-over step. Resurrection clears the dead flag and re-enables physics. Regeneration,
 * cooldowns and status timers are named Timing coroutines, so killing a name before rerunning it
 * keeps at most one copy of each.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using Talvoria;


/// <summary>
/// Each instance is either the locally owned player (photonView.isMine) or a remote copy; most
/// input, stat and HUD work runs only on the owner, while animation, sprites and death visuals also
/// run on copies.
/// </summary>
public class PlayerController : MonoBehaviour
{

    /// <summary>
    /// Timing coroutine tags for the regeneration routines of the two ring slots, so equipping a
    /// ring can kill and replace only that slot's routine.
    /// </summary>
    private const string ring1routine = "ring1routine";
    private const string ring2routine = "ring2routine";

    private Rigidbody2D rigidbody;
    private Transform myTransform;
    [SerializeField] private WeaponTrigger weaponTrigger;
    [SerializeField] private Animator anim;
    [SerializeField] private SpriteRenderer hatSprite;
    [SerializeField] private SpriteRenderer headSprite;
    [SerializeField] private SpriteRenderer armorSprite;
    [SerializeField] private SpriteRenderer faceSprite;

    [SerializeField] private SpriteRenderer[] legSprites;
    [SerializeField] private SpriteRenderer[] armSprites;
    [SerializeField] private TextMesh nameTag;
    [SerializeField] private GameObject ressurectObject;

    [SerializeField] private SpriteRenderer emote;
    private Transform emoteTransform;

    private PlayerSprite playerSprite;

    private Pet pet;

    public DeathEffect deathEffect;
    /// <summary>
    /// Applied once per Jump through AddForce; only vertical.
    /// </summary>
    private Vector2 jumpForce = new Vector2(0, 350f);
    /// <summary>
    /// Horizontal speed cap checked in MovePlayer; MovePlayer pushes and sets velocity only while
    /// |velocity.x| is below this value.
    /// </summary>
    public ObscuredFloat m_MoveSpeed = 4f;

    /// <summary>
    /// Seconds between attacks, read by _AttackCoolDown and _SwitchWeapon; EquipWeapon resets it to
    /// 0.5 when unarmed or to the weapon's WeaponSpeed.
    /// </summary>
    private float m_AttackSpeed
    {
        get { return _m_AttackSpeed; }
        set { _m_AttackSpeed = value; }

    }
    /// <summary>
    /// Held-attack input; Update calls Attack every frame while it is true, and teleport, death and
    /// InitCharacter clear it.
    /// </summary>
    public bool m_AttackDown;

    /// <summary>
    /// Directional input from outside; a nonzero value means that side is pressed, and a change to
    /// a new nonzero value re-triggers SetDirection.
    /// </summary>
    public int m_Left, m_Right;

    private ObscuredFloat _m_AttackSpeed = 0.45f;

    PhotonView photonView;

    private CharacterRaceAsset heroBase;
    private ItemAsset weapon;
    private ItemAsset shield;
    private ItemAsset armor;

    private PlayerStats stats;

    /// <summary>
    /// canAttack gates Attack and is restored by _AttackCoolDown; switchWeaponDelay is true for
    /// m_AttackSpeed seconds after a weapon change.
    /// </summary>
    ObscuredBool canAttack = true, switchWeaponDelay = false;

    Collider2D collider;

    public bool dead = false;

    /// <summary>
    /// Reused for every custom-property update; each Equip method clears it first so only the keys
    /// it sets are sent.
    /// </summary>
    private ExitGames.Client.Photon.Hashtable heroProperties = new ExitGames.Client.Photon.Hashtable();
    /// <summary>
    /// Holds the "zone" key, set to -1 on teleport to town; AnimateDead reads that key on the owner
    /// to decide whether the resurrect object appears.
    /// </summary>
    private ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();


    /// <summary>
    /// shieldId and weaponId cache the remote owner's equipped ids; UpdateArmorSprite reads them to
    /// decide whether armor may draw the arm sprites.
    /// </summary>
    private int  raceId, helmId, bodyId, shieldId, weaponId;
    private int networkZPos; // clients random z pos to avoid collisions

    /// <summary>
    /// Caches components and starts facing right (direction 1) with the emote hidden.
    /// </summary>
    void Awake()
    {

        collider = GetComponent<Collider2D>();
        rigidbody = GetComponent<Rigidbody2D>();
        myTransform = transform;
        playerSprite = GetComponentInChildren<PlayerSprite>();
        photonView = GetComponent<PhotonView>();
        stats = new PlayerStats();

        anim.SetFloat(Definitions.anim_Direction, 1);
        emote.gameObject.SetActive(false);
        emoteTransform = emote.transform;
    }

    /// <summary>
    /// Runs for every instance; the owner's camera hookup and HUD depend on isMine, and online
    /// versus offline decides name tag and social HUD.
    /// </summary>
    void Start()
    {

        emote.gameObject.SetActive(false);
        collider.enabled = true;
        rigidbody.isKinematic = false;

        // Does nothing for remote copies.
        AttachCamera();

        GameController.instance.networkManager.AddPlayer(this);

        // Remote copies rebuild their look from the owner's custom properties: race first, since
        // the equipment updates fall back to the race sprites.
        if (!photonView.isMine)
        {
            heroBase = GameController.instance.hud.characterCreate.RaceAssetAtIndex((int)photonView.owner.customProperties["race"]);
            headSprite.sprite = heroBase.headSprite;
            // Shield runs before armor because UpdateShieldSprite caches shieldId, and
            // UpdateArmorSprite uses it to decide whether armor may draw armSprites[0].
            UpdateShieldSprite();
            UpdateArmorSprite();
            UpdateHelmSprite();
            UpdateWeaponSprite();
        }

        // Online only: each player gets a name tag and a depth offset so overlapping avatars draw
        // in a stable order.
        if (!PhotonNetwork.offlineMode)
        {
            nameTag.gameObject.SetActive(true);
            nameTag.text = photonView.owner.name;
            // Links the Photon player back to this controller so other code can reach it from the
            // player.
            photonView.owner.TagObject = this;

            var newPos = myTransform.position;
            // Unity's integer Random.Range excludes the upper bound, so this yields -30 to 0;
            // Teleport keeps this z on every move.
            networkZPos = Random.Range(-30, 1);
            newPos.z = networkZPos;
            myTransform.position = newPos;

            if (photonView.isMine)
            {
                GameController.instance.hud.chat.Show(true);
                GameController.instance.hud.playerListButton.SetActive(true);
            }
            else
            {
                GameController.instance.hud.playerIndicator.Add(photonView.owner);
            }
        }
        else
        {
            nameTag.gameObject.SetActive(false);
            GameController.instance.hud.chat.Show(false);
            GameController.instance.hud.playerListButton.SetActive(false);
            GameController.instance.hud.playerList.Hide();
        }
    }

    /// <summary>
    /// Rebuilds inventory, then equipment from the saved data; InitCharacter calls it after base
    /// stats are set so item bonuses stack on race values.
    /// </summary>
    public void ReloadEquipmentFromSave()
    {
        GameController.instance.hud.inventory.Load();
        GameController.instance.hud.inventory.LoadEquipment();
    }

    /// <summary>
    /// Owner only: replaces all camera targets with this transform and snaps the camera instead of
    /// letting it pan.
    /// </summary>
    private void AttachCamera()
    {
        if (photonView.isMine)
        {
            ProCamera2D.Instance.RemoveAllCameraTargets(0);
            ProCamera2D.Instance.AddCameraTarget(this.myTransform, 1, 1, 0);
            ProCamera2D.Instance.MoveCameraInstantlyToPosition(myTransform.position);
        }
    }

    /// <summary>
    /// Moves instantly, keeping this player's networkZPos depth, and cancels a held attack.
    /// </summary>
    public void Teleport(Vector3 pos)
    {
        m_AttackDown = false;
        pos.z = networkZPos;
        myTransform.position = pos;
        // The camera and pet follow only on the owner; a dead pet stays where it is.
        if (photonView.isMine)
        {
            ProCamera2D.Instance.MoveCameraInstantlyToPosition(myTransform.position);
            if (pet != null) {
                if (pet.alive)
                {
                    pet.Teleport(pos);
                }
            }
        }
    }

    /// <summary>
    /// Tag is "statusTimer_" plus the status number, so RemoveStatusCountdown can kill exactly one
    /// status's timer.
    /// </summary>
    public void StatusCountdown(UnitStatus status)
    {
        Timing.RunCoroutine(_StatusCountdown(status), "statusTimer_" + (int)status);
    }

    /// <summary>
    /// Clears the status from stats before killing its timer; both are needed, since the timer
    /// alone never clears the status.
    /// </summary>
    public void RemoveStatusCountdown(UnitStatus status)
    {
        Stats.RemoveStatus(status);
        Timing.KillCoroutines("statusTimer_" + (int)status);
    }

    /// <summary>
    /// Ticks every 2 seconds until the player dies or the tagged coroutine is killed. Only Poison
    /// has an effect: 1 damage per tick, and a killing tick calls Dead and ends the loop. Other
    /// statuses just keep the loop alive.
    /// </summary>
    IEnumerator<float> _StatusCountdown(UnitStatus stat)
    {
        while (!dead)
        {
            yield return Timing.WaitForSeconds(2f);
            if (stat == UnitStatus.Poison)
            {
                bool alive = stats.TakeDamage(1);
                GameController.instance.hud.hp.UpdateValues(stats.currentHP);
                // The dead check stops Dead from running twice if death already came from another
                // path during the wait.
                if (!dead && !alive)
                {
                    Dead();
                    yield break;
                }
            }
        }
    }

    /// <summary>
    /// Sets up a fresh character from a race asset, used at start and on restart. Order matters:
    /// base sprites and race stats first, then saved equipment layered on top, then HP and MP
    /// refilled to the new maxima.
    /// </summary>
    public void InitCharacter(CharacterRaceAsset hero)
    {
        // Statuses, collider and physics are reset here because a previous death may have left the
        // body kinematic with no collider.
        stats.ClearStatus();
        collider.enabled = true;
        rigidbody.isKinematic = false;

        heroBase = hero;
        ressurectObject.SetActive(false);

        m_AttackDown = false;

        InitBaseSprites();
        InitStats();
        ReloadEquipmentFromSave();
        // Runs after equipment so MaxHP/MaxMP include item bonuses.
        AddHP(stats.MaxHP);
        AddMP(stats.MaxMP);

        if (photonView.isMine)
        {
            // Killing first keeps one stamina regen loop even when InitCharacter runs again; the 5
            // is seconds per point.
            Timing.KillCoroutines("regenStamina");
            Timing.RunCoroutine(_RegenStamina(5), "regenStamina");

            GameController.instance.myTradeNode.SetName();
        }
    }

    /// <summary>
    /// Fills every body slot from the race: hair in the hat slot, and index 0 and 1 of the leg and
    /// arm arrays. Equipment then overrides these slots.
    /// </summary>
    private void InitBaseSprites()
    {               
        this.headSprite.sprite = heroBase.headSprite;
        this.hatSprite.sprite = heroBase.hairSprite;
        this.armorSprite.sprite = heroBase.bodySprite;

        this.legSprites[0].sprite = heroBase.legSprite;
        this.armSprites[0].sprite = heroBase.armSprite;
        this.legSprites[1].sprite = heroBase.legSprite;
        this.armSprites[1].sprite = heroBase.armSprite;
    }

    /// <summary>
    /// Sets stats from the race and fills the HP, MP and stamina HUD bars to full.
    /// </summary>
    private void InitStats()
    {
        stats.StatsFromBase(heroBase);

        GameController.instance.hud.hp.UpdateValues(stats.MaxHP, stats.MaxHP);
        GameController.instance.hud.mp.UpdateValues(stats.MaxMP, stats.MaxMP);
        GameController.instance.hud.stamina.UpdateValues(stats.MaxStamina, stats.MaxStamina);
    }

    /// <summary>
    /// Per-frame input and physics for the live local owner. For remote, dead or paused instances
    /// it only syncs physics with the dead flag and returns.
    /// </summary>
    void Update()
    {

        if (!GameController.instance.Playing || !photonView.isMine || !stats.Alive || dead)
        {
            // Dead bodies go kinematic with no collider; a revived one gets both back. Each branch
            // acts only on a change, so this costs nothing on later frames.
            if (dead && collider.enabled)
            {
                rigidbody.isKinematic = true;
                collider.enabled = false;
            } else
            if (!dead && !collider.enabled)
            {
                rigidbody.isKinematic = false;
                collider.enabled = true;
            }
            return;
        }

        if (m_AttackDown)
        {
            Attack();
        }

        // With both sides pressed and both new, SetDirection(true) runs first and
        // SetDirection(false) second, so the player ends up facing right.
        if (m_Left != 0 || m_Right != 0)
        {
            if (m_Left != 0 && m_Left != lastLeftDirection)
            {
                SetDirection(true);
            }

            if (m_Right != 0 && m_Right != lastRightDirection)
            {
                SetDirection(false);
            }

            // Runs every frame while a direction is held; the move animation bool is sent only on
            // its first frame, not every frame.
            MovePlayer();

            if (!anim.GetBool(Definitions.anim_Move))
            {
                anim.SetBool(Definitions.anim_Move, true);

                if (!PhotonNetwork.offlineMode)
                {
                    photonView.RPC("RPCBoolAnim", PhotonTargets.Others, true, Definitions.anim_Move);
                }
            }
        }
        else
        {
            StopMoving();
        }
    }

    /// <summary>
    /// Kills the player if outside the rectangle x between -134.5 and -6.4 (both excluded) and y
    /// from 30 (included) to 44.5 (excluded), but only while the map reports the survival zone.
    /// </summary>
    public void ValidateSurvivalZonePlayer()
    {
        if (GameController.instance.map.InSurvivalZone)
        {
            if (myTransform.position.x <= -134.5 ||
                myTransform.position.x >= -6.4 ||
                myTransform.position.y < 30f ||
                myTransform.position.y >= 44.5)
            {
                Dead();
            }
        }
    }

    /// <summary>
    /// The m_Left/m_Right values last used to set direction; SetDirection zeroes the other side, so
    /// pressing the opposite side always re-triggers it.
    /// </summary>
    private int lastLeftDirection, lastRightDirection;
    /// <summary>
    /// Facing flag read by MovePlayer for the push sign and by placement and SummonPet logic.
    /// </summary>
    public bool Left;
    /// <summary>
    /// Sets facing: animator Direction 0 is left, 1 is right. The float and its RPC change only
    /// when the value differs, while weaponTrigger.Direction is called on every call.
    /// </summary>
    private void SetDirection(bool left)
    {
        if (left)
        {
            Left = true;

            lastLeftDirection = m_Left;
            lastRightDirection = 0;

            if (anim.GetFloat(Definitions.anim_Direction) != 0)
            {
                anim.SetFloat(Definitions.anim_Direction, 0);

                if (!PhotonNetwork.offlineMode)
                {
                    photonView.RPC("RPCFloatAnim", PhotonTargets.Others, 0f, Definitions.anim_Direction);
                }
            }
            weaponTrigger.Direction();
        }
        else
        {
            Left = false;

            lastRightDirection = m_Right;
            lastLeftDirection = 0;

            if (anim.GetFloat(Definitions.anim_Direction) != 1)
            {
                anim.SetFloat(Definitions.anim_Direction, 1);

                if (!PhotonNetwork.offlineMode)
                {
                    photonView.RPC("RPCFloatAnim", PhotonTargets.Others, 1f, Definitions.anim_Direction);
                }
            }
            weaponTrigger.Direction();
        }
    }

    
    /// <summary>
    /// Clears input, stops the move animation (sent to others only on a change), and kills
    /// horizontal drift only when vertical velocity is exactly 0, so a player in mid-air keeps
    /// momentum.
    /// </summary>
    public void StopMoving()
    {
        m_Left = 0;
        m_Right = 0;

        if (anim.GetBool(Definitions.anim_Move))
        {
            anim.SetBool(Definitions.anim_Move, false);
            if (!PhotonNetwork.offlineMode)
            {
                photonView.RPC("RPCBoolAnim", PhotonTargets.Others, false, Definitions.anim_Move);
            }
        }

        if (rigidbody.velocity.y == 0)
        {
            rigidbody.velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// Offline revives at once; online sends the revive RPC to everyone, but only while dead.
    /// </summary>
    public void Resurrect()
    {
        if (PhotonNetwork.offlineMode)
        {
            RpcResurrect();
        }
        else if (dead) {            
            photonView.RPC("RpcResurrect", PhotonTargets.All);
        }
        
    }

    /// <summary>
    /// May show an interstitial ad before the town revive, depending on GameController.AdFlood.
    /// </summary>
    public void ResurrectAtTown()
    {
        if (GameController.AdFlood)
        {
            AdManager.instance.ShowInterstitial();
        }        
        
        if (PhotonNetwork.offlineMode)
        {
            RpcResurrectAtTown();
        }
        else
        {
            photonView.RPC("RpcResurrectAtTown", PhotonTargets.All);
        }
    }

    /// <summary>
    /// Runs on every client. The early return makes repeat calls do nothing; the owner refills HP,
    /// ends the death countdown and publishes dead = 0, which CheckForPlayersDeath on other clients
    /// reads.
    /// </summary>
    [PunRPC]
    void RpcResurrect()
    {
        if (!dead)
        {
            return;
        }
        dead = false;

        if (photonView.isMine)
        {
            // 1999 is passed to stats.AddHP, which decides how much is actually added.
            AddHP(1999);

            GameController.instance.hud.deathCountDown.EndCountDown();
            GameController.instance.hud.ShowDisconnectButton(false);

            heroProperties.Clear();
            heroProperties["dead"] = 0;
            PhotonNetwork.player.SetCustomProperties(heroProperties);

            // The revive jump runs after dead is cleared, because Jump does nothing while dead.
            Jump();
        }
        
        ressurectObject.SetActive(false);
        collider.enabled = true;
        rigidbody.isKinematic = false;

        GameController.instance.sound.PauseAndResumeCurrentMusic();
        GameController.instance.sound.PlaySfx(Sfx.resurrect);
        playerSprite.gameObject.SetActive(true);
        // Revived players always face left.
        SetDirection(true);
            
    }

    /// <summary>
    /// Unlike RpcResurrect, this has no dead check, so it also moves a living player to town.
    /// TeleportToTown runs before dead is cleared.
    /// </summary>
    [PunRPC]
    void RpcResurrectAtTown()
    {
        TeleportToTown();
        dead = false;

        GameController.instance.sound.PlaySfx(Sfx.resurrect);

        if (photonView.isMine)
        {
            GameController.instance.hud.deathCountDown.EndCountDown();
            GameController.instance.hud.ShowDisconnectButton(false);
            heroProperties.Clear();
            heroProperties["dead"] = 0;
            PhotonNetwork.player.SetCustomProperties(heroProperties);

            Jump();

            GameController.instance.sound.PauseAndResumeCurrentMusic();
        }

        ressurectObject.SetActive(false);
        collider.enabled = true;
        rigidbody.isKinematic = false;

        playerSprite.gameObject.SetActive(true);
        SetDirection(true);
    }

    /// <summary>
    /// Owner rebuilds the town and, online, publishes zone = -1; every client then moves the avatar
    /// to the town entry and refills HP and MP.
    /// </summary>
    public void TeleportToTown()
    {
        if (photonView.isMine)
        {
            GameController.instance.town.Init(false);
            if (!PhotonNetwork.offlineMode)
            {
                properties["zone"] = -1;
                PhotonNetwork.SetPlayerCustomProperties(properties);
            }
        }
        Teleport(GameController.instance.map.townEntry.position);

        // Resets the resurrect marker offset, the same value AnimateDead uses.
        ressurectObject.transform.localPosition = new Vector2(0.25f, 0);
        AddHP(1999);
        AddMP(1999);
    }

    /// <summary>
    /// Each call adds a fixed push of ±20 and then sets x velocity to ±3, so the player moves at 3
    /// units/s as long as 3 stays below m_MoveSpeed (4 by default). When x velocity reads exactly 0
    /// at this point, y velocity is lowered by 1.
    /// </summary>
    public void MovePlayer()
    {
        Vector2 vec = myTransform.position;
        vec.x += Left ? -1 : 1;

        if (rigidbody.velocity.x < m_MoveSpeed)
        {
            if (rigidbody.velocity.x > m_MoveSpeed * -1)
            {
                rigidbody.AddForce(new Vector2(Left ? -20 : 20, 0));
                float velocityY = rigidbody.velocity.y;
                if (rigidbody.velocity.x == 0)
                {
                    velocityY -= 1f;
                } 
                rigidbody.velocity = new Vector2(Left ? -3 : 3, velocityY);
            }
        }
    }


    /// <summary>
    /// Uses the equipped item by kind, checked in order: food, placeable, combo book, pet,
    /// otherwise a melee swing. Every branch clears canAttack and starts the attack-speed cooldown,
    /// so a held button repeats once per m_AttackSpeed.
    /// </summary>
    public void Attack()
    {

        
        if (canAttack && !dead)
        {

            canAttack = false;
            if (weapon != null && weapon.Food)
            {
                Timing.KillCoroutines("_AttackCoolDown");
                Timing.RunCoroutine(_AttackCoolDown(), "_AttackCoolDown");
                
                UseEquippedFood();
            }
            else if (weapon != null && weapon.placeable)
            {
                Timing.KillCoroutines("_AttackCoolDown");
                Timing.RunCoroutine(_AttackCoolDown(), "_AttackCoolDown");

                // Zone -1 means outside any zone. Inside a zone whose asset forbids placement, the
                // drop is refused.
                if (GameController.instance.map.myCurrentZone != -1 && !GameController.instance.map.CurrentZone.zoneAsset.canPlace)
                {
                    GameController.instance.hud.message.Show(Definitions.kCantDropText, true);
                }
                else if (GameController.instance.map.myCurrentZone != -1 || weapon.id == 1819671)
                {
                    // Reached inside a placement-allowing zone or, outside zones, only for the
                    // item with that exact id; placement consumes one from inventory.
                    GameController.instance.dropManager.PlaceItem(myTransform.position, weapon, GameController.instance.map.myCurrentZone, Left, false);
                    GameController.instance.hud.inventory.RemoveItems(weapon.id, 1);
                    
                }
                else
                {
                    GameController.instance.hud.message.Show(Definitions.kCantDropText, true);
                }
            }
            else if( weapon != null && weapon.ComboBook )
            {
                Timing.KillCoroutines("_AttackCoolDown");
                Timing.RunCoroutine(_AttackCoolDown(), "_AttackCoolDown");
                
                UseEquippedBook();
            }
            else if (weapon != null && weapon.Pet)
            {
                Timing.KillCoroutines("_AttackCoolDown");
                Timing.RunCoroutine(_AttackCoolDown(), "_AttackCoolDown");

                SummonPet();
            }
            else
            {
                // Local swing starts the cooldown; other clients play it through RPCTriggerAnim,
                // which calls SwingAttack(false) so no cooldown runs there.
                SwingAttack(true);
                if (!PhotonNetwork.offlineMode)
                {
                    photonView.RPC("RPCTriggerAnim", PhotonTargets.Others, Definitions.anim_Attack);
                }
            }
       }
    }

    private void SwingAttack(bool local)
    {
        anim.SetTrigger(Definitions.anim_Attack);
        if (local) { 
            Timing.KillCoroutines("_AttackCoolDown");
            Timing.RunCoroutine(_AttackCoolDown(), "_AttackCoolDown");
        }
    }

    /// <summary>
    /// The HUD is updated only when stats.AddHP reports a change and only on the owner.
    /// </summary>
    public void AddHP(int hp = 1)
    {
        if(stats.AddHP(hp))
        if (photonView.isMine)
        {
            GameController.instance.hud.hp.UpdateValues(stats.currentHP);
        }
    }

    public void AddMP(int mp = 1)
    {
        if(stats.AddMP(mp))
        if (photonView.isMine)
        {
            GameController.instance.hud.mp.UpdateValues(stats.currentMP);
        }
    }

    /// <summary>
    /// Returns stats.UseMp's result and updates the MP bar only when it succeeded.
    /// </summary>
    public bool UseMp(int mp)
    {
        if (stats.UseMp(mp)) {
            GameController.instance.hud.mp.UpdateValues(stats.currentMP);
            return true;
        }
        return false;
    }

    public void AddStamina(int sta = 1)
    {
        if(stats.AddStamina(sta))
        if (photonView.isMine)
        {
            GameController.instance.hud.stamina.UpdateValues(stats.currentStamina);
        }
    }

    /// <summary>
    /// Applies a food item: HP and energy only when positive, with floating text for each; then
    /// gives or removes its status (give takes priority), then consumes one through the inventory.
    /// </summary>
    private void UseEquippedFood()
    {
        if (weapon.hp > 0) {
            AddHP(weapon.hp);
            HealText(weapon.hp);
        }
         
        if (weapon.energy > 0) {
            AddMP(weapon.energy);
            HealManaText(weapon.energy);
        }

        if (weapon.giveStatus)
        {
            GameController.instance.hud.status.AddStatus(weapon.statusEffect, weapon.statusEffectDuration);
        } else if (weapon.removeStatus)
        {
            GameController.instance.hud.status.RemoveStatus(weapon.statusEffect);
        }
        GameController.instance.hud.inventory.UseEquipped();
    }

    /// <summary>
    /// Opens the combo book HUD at the book's tier, titled with the item, and plays its sound; the
    /// book is not consumed.
    /// </summary>
    private void UseEquippedBook()
    {
        GameController.instance.hud.ShowComboBook(weapon.bookTier);
        GameController.instance.hud.combine.SetCombineListTitle(weapon.Title);
        GameController.instance.sound.PlaySfx(weapon.usedSound);
    }

    /// <summary>
    /// Waits the current m_AttackSpeed, read when the coroutine starts, then re-allows attacks.
    /// </summary>
    private IEnumerator<float> _AttackCoolDown()
    {
        yield return Timing.WaitForSeconds(m_AttackSpeed);
        canAttack = true;
    }

    private IEnumerator<float> _SwitchWeapon(float wait)
    {
        switchWeaponDelay = true;
        yield return Timing.WaitForSeconds(wait);
        switchWeaponDelay = false;
    }

    public bool SwitchWeaponDelay
    {
        get
        {
            return switchWeaponDelay;
        }
    }

    /// <summary>
    /// Grounded means vertical velocity exactly 0, so a jump at the peak of an arc counts as
    /// grounded. Ground jumps are free; each air jump costs one stamina and needs at least one.
    /// </summary>
    public void Jump()
    {
        if (!dead && rigidbody != null)
        {
            bool grounded = rigidbody.velocity.y == 0;

            if (grounded || stats.currentStamina > 0)
            {
                rigidbody.AddForce(jumpForce);
                anim.SetTrigger(Definitions.anim_Jump);
                if (!PhotonNetwork.offlineMode)
                {
                    photonView.RPC("RPCTriggerAnim", PhotonTargets.Others, Definitions.anim_Jump);
                }
                if (!grounded)
                {
                    stats.currentStamina--;
                    GameController.instance.hud.stamina.UpdateValues(stats.currentStamina);
                }

            }            
        }
    }


    /// <summary>
    /// RPC receivers that copy animator changes from the owner to remote copies.
    /// </summary>
    [PunRPC]
    void RPCBoolAnim(bool v, string anim)
    {
        this.anim.SetBool(anim, v);
    }

    [PunRPC]
    void RPCFloatAnim(float f, string anim)
    {
        this.anim.SetFloat(anim, f);
    }

    /// <summary>
    /// Attack triggers go through SwingAttack(false) for the animation only. On the master, any
    /// animation from another player's copy resets that player's AFK damage counter.
    /// </summary>
    [PunRPC]
    void RPCTriggerAnim(string anim)
    {
        if (anim == Definitions.anim_Attack)
        {
            SwingAttack(false);
        }
        else
        {
            this.anim.SetTrigger(anim);
        }

        if (!photonView.isMine && PhotonNetwork.isMasterClient)
        {
            clientDamageCounter = 0;
        }
    }

    private IEnumerator<float> _RecoverStamina()
    {
        while (stats.HasStatus(UnitStatus.Fatigue))
        {
            yield return Timing.WaitForSeconds(1);
        }
        yield return Timing.WaitForSeconds(2.5f);

        stats.AddStamina(1);
        GameController.instance.hud.stamina.UpdateValues(stats.currentStamina);
    }

    /// <summary>
    /// Adds one stamina every wait seconds while alive, pausing the timer in 1-second steps while
    /// Fatigue is active; runs until killed by tag.
    /// </summary>
    private IEnumerator<float> _RegenStamina(float wait = 5)
    {
        while (true)
        {
            while (stats.HasStatus(UnitStatus.Fatigue))
            {
                yield return Timing.WaitForSeconds(1);
            }
            yield return Timing.WaitForSeconds(wait);
            if (!dead)
            {
                AddStamina(1);
            }

            
        }
    }

    /// <summary>
    /// Ring MP regen: +1 every wait seconds when stats.CanRegenMP holds and the player is alive.
    /// </summary>
    private IEnumerator<float> _RegenMP(float wait = 5)
    {
        while (true)
        {
            yield return Timing.WaitForSeconds(wait);
            if (stats.CanRegenMP && !dead)
            {
                AddMP(1);
            }
        }
    }

    /// <summary>
    /// Ring HP regen, like _RegenMP but gated by stats.CanRegenHP; default period 7 seconds.
    /// </summary>
    private IEnumerator<float> _RegenHP(float wait = 7)
    {
        while (true)
        {
            yield return Timing.WaitForSeconds(wait);
            if (stats.CanRegenHP && !dead)
            {
                AddHP(1);
            }
        }
    }

    /// <summary>
    /// Removes any current pet before taking the new one, so only one pet is held.
    /// </summary>
    public void SetPet(Pet pet)
    {
        if (this.pet != null)
        {
            this.pet.Remove();
        }

        this.pet = pet;
    }
     

    /// <summary>
    /// Offline, pets come from the pool keyed by item id. Online, only the master creates network
    /// objects: the master spawns directly and tells others the owner id, and other clients ask the
    /// master through RequestSummon.
    /// </summary>
    private void SummonPet()
    {
        if (pet != null)
        {
            pet.Remove();
        }

        if (PhotonNetwork.offlineMode)
        {
            pet = FastPoolManager.GetPool(weapon.id, weapon.prefab).FastInstantiate<Pet>();
            pet.Init();
        }
        else
        {
            if (PhotonNetwork.isMasterClient)
            {
                pet = PhotonNetwork.Instantiate(weapon.prefab.name, myTransform.position, Quaternion.identity, 0).GetComponent<Pet>();
                pet.Init();
                pet.ownerId = NetID;
                pet.photonView.RPC("RpcSetPet", PhotonTargets.Others, NetID);
            }
            else
            {
                photonView.RPC("RequestSummon", PhotonTargets.MasterClient, weapon.prefab.name, NetID);
            }
        }
    }

    /// <summary>
    /// Runs on the master: spawns a scene-owned pet, hands ownership to the player whose ID
    /// matches, and tells all clients which player owns it. If no player matches, the pet keeps its
    /// scene ownership.
    /// </summary>
    [PunRPC]
    private void RequestSummon(string petName, int playerId)
    {
        // it's on the master clients to init, distroy pets & cores
        GameObject pet = PhotonNetwork.InstantiateSceneObject(petName, myTransform.position, Quaternion.identity, 0);
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            if (PhotonNetwork.playerList[i].ID == playerId)
            {
                pet.GetComponent<Pet>().photonView.TransferOwnership(PhotonNetwork.playerList[i]);
                pet.GetComponent<Pet>().photonView.RPC("RpcSetPet", PhotonTargets.All, playerId);
            }
        }
    }

    /// <summary>
    /// Removes the pet only when its item id matches petId, or always when force is set.
    /// </summary>
    public void UnsummonPet(int petId, bool force = false)
    {
        if (pet != null)
        {
            if (force || pet.itemAsset.id == petId)
            {
                pet.Remove();
            }
        }
    }

    public PhotonView PhotonView
    {
        get
        {

            return photonView;
        }
    }

    /// <summary>
    /// Maps item types to equip routines; slot matters only for accessories, and any other type is
    /// treated as a weapon.
    /// </summary>
    public void EquipItem(ItemType type, ItemAsset item, int slot)
    {
        switch (type)
        {
            case ItemType.Weapon: 
                EquipWeapon(item);
                break;
            case ItemType.Shield:
                EquipShield(item);
                break;
            case ItemType.Helm:
                EquipHat(item);
                break;
            case ItemType.Body:
                EquipChest(item);
                break;
            case ItemType.Accesory:
                EquipRing(item, slot);
                break;
            default:
                EquipWeapon(item);
                break;     
        }
    }

    /// <summary>
    /// Returns true when this call killed the owner; on remote copies it always returns true and
    /// only plays effects.
    /// </summary>
    public bool TakeDamage(int damage)
    {
        if (photonView.isMine && stats.Alive)
        {
            // Defense reduction happens only on the owner; remote copies show the raw incoming
            // number.
            damage = CalculateDamage(damage);
            bool alive = stats.TakeDamage(damage);

            this.DamageText(damage);
            

            GameController.instance.hud.hp.UpdateValues(stats.currentHP);
            GameController.instance.sound.PlaySfx(Sfx.takeDamage);

            // Any HP above 1000 after a hit calls goods.ManWTF.
            if (stats.currentHP > 1000) {
                GameController.instance.goods.ManWTF();
            }

            if (!dead && !alive)
            {
                Dead();
                return true;
            }
            playerSprite.Flash();
            return false;

        }
        else
        {
            GameController.instance.sound.PlaySfx(Sfx.takeDamage);

            this.DamageText(damage);
            playerSprite.Flash();

            // Hits that land on another player's copy feed the master's AFK counter.
            CheckForAFKClient();
            return true;
        }
    }


    /// <summary>
    /// Master only: counts hits on another player's copy with no sign of activity between them.
    /// From the 9th hit it pings the owner; a reply or any animation RPC resets the count. At 18
    /// the copy is marked dead and the owner is sent RpcKick. Example: hits 9 through 17 each send
    /// a ping, and hit 18 kicks.
    /// </summary>
    private void CheckForAFKClient()
    {
        if (PhotonNetwork.isMasterClient)
        {
            clientDamageCounter += 1;
            if (clientDamageCounter >= 9f)
            {
                if (clientDamageCounter >= 18)
                {
                    dead = true;
                    photonView.RPC("RpcKick", this.photonView.owner);
                }
                else
                {
                    photonView.RPC("RpcPingFromMaster", this.photonView.owner);
                }
            }
        }
    }

    [PunRPC]
    void RpcKick()
    {
        GameController.instance.networkManager.Disconnect();
    }

    /// <summary>
    /// Owner side of the AFK check: answers the master, which then resets the counter.
    /// </summary>
    [PunRPC]
    void RpcPingFromMaster()
    {
        photonView.RPC("RpcRecievedPing", PhotonTargets.MasterClient);
    }


    [PunRPC]
    void RpcRecievedPing()
    {
        clientDamageCounter = 0;
    }

    private int clientDamageCounter;
    private Vector2 clientLastPosition;

    /// <summary>
    /// Reduces damage by a random roll from Unity's integer Random.Range, lower bound inclusive and
    /// upper exclusive. The lower bound rises with defense in bands, and defense itself is the
    /// upper bound. Example: defense 60 gives extra = (int)(9 + 9.6) = 18, so rand is 18..59 and 30
    /// damage becomes 1 at worst. With defense 10 or less, extra is -3, so the roll can still be
    /// positive when defense is above 1.
    /// </summary>
    private int CalculateDamage(int damage)
    {
        int extra = -3;
        if (stats.ExtraDefenseValue > 150)
        {
            extra = (int)(27 + (stats.ExtraDefenseValue * 0.30f));
        }
        else if (stats.ExtraDefenseValue > 100)
        {
            extra = (int)(19 + (stats.ExtraDefenseValue * 0.22f));
        }
        else if (stats.ExtraDefenseValue > 50)
        {
            extra = (int)(9 + (stats.ExtraDefenseValue * 0.16f));
        }
        else if (stats.ExtraDefenseValue > 30)
        {
            extra = (int)(5 + (stats.ExtraDefenseValue * 0.15f));
        }
        else if (stats.ExtraDefenseValue > 20)
        {
            extra = (int)(3 + (stats.ExtraDefenseValue * 0.1f));
        }
        else if (stats.ExtraDefenseValue > 10)
        {
            extra = 2;
        }
        else
        {
            extra = -3;
        }

        int rand = Random.Range(extra, stats.ExtraDefenseValue);
        // Zero or negative rolls block nothing; a block never takes damage below 1.
        if (rand > 0)
        {
            damage -= rand;
            if (damage <= 0) // cant block for full amount, must take 1dmg, shouldnt happen anyway i guess
            {
                damage = 1;
            }
        }

        return damage;
    }

    /// <summary>
    /// Logs the click, then runs the normal death path.
    /// </summary>
    public void Suicide()
    {
        MyAnalytics.LogClick("Suicide", "Click");
        Dead();
    }

    /// <summary>
    /// In the survival zone, posts the current day count as a high score, deletes the offline
    /// survival save and logs the death day.
    /// </summary>
    private void CheckSurvivalZone()
    {
        if (GameController.instance.map.InSurvivalZone)
        {
            GameController.instance.social.PostHighScore(GameController.instance.time.day);
            if (PhotonNetwork.offlineMode)
            {
                ((SurvivalZoneController)GameController.instance.map.CurrentZone).DeleteSurvivalSave();
            }
            MyAnalytics.LogDead(GameController.instance.time.day.ToString(), "-");
        }        
    }

    /// <summary>
    /// Announces this death and returns whether the game should end. Online it sends RpcDead to all
    /// and publishes dead = 1, then scans other players' dead property: if any shows 0, the game
    /// continues and a death countdown starts. Offline it applies RpcDead locally and always
    /// returns true.
    /// </summary>
    private bool CheckForPlayersDeath ()
    {
        bool end = true;

        if (!PhotonNetwork.offlineMode)
        {
            GameController.instance.hud.ShowDisconnectButton(true);
            photonView.RPC("RpcDead", PhotonTargets.All);
            
            heroProperties.Clear();
            heroProperties["dead"] = 1;
            PhotonNetwork.player.SetCustomProperties(heroProperties);

            foreach (var player in PhotonNetwork.otherPlayers)
            {
                if (player == null)
                {
                    continue;
                }
                // if any player is game not dead, mark not over
                if ((int)player.customProperties["dead"] == 0)
                {
                    end = false;
                    break;
                }
            }
            if (!end)
            {
                GameController.instance.hud.deathCountDown.StartCountDown();
            }

        }
        else
        {
            RpcDead();
        }

        return end;
    }

    void Dead()
    {
        // The status HUD is cleared even when not Playing; everything else below needs Playing.
        GameController.instance.hud.status.ClearStatus();

        if (GameController.instance.Playing)
        {
            bool allPlayersDead = true;
            dead = true;
            m_AttackDown = false;

            CheckSurvivalZone();
            // Must run after dead is set, so the RpcDead that the owner receives finds it already
            // true.
            allPlayersDead = CheckForPlayersDeath();


            // Inside a zone, offline death always ends the arena while online needs everyone dead.
            // Outside zones, the game is over only when all players are dead.
            if (GameController.instance.map.myCurrentZone != -1)
            {
                if (PhotonNetwork.offlineMode)
                {
                    RpcArenaOver();
                } else
                if (allPlayersDead)
                {
                    photonView.RPC("RpcArenaOver", PhotonTargets.All);
                }
            }
            else
            {
                if (allPlayersDead)
                {
                    if (PhotonNetwork.offlineMode)
                    {
                        RPCGameOver();
                    }
                    else
                    {
                        photonView.RPC("RPCGameOver", PhotonTargets.All);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends the arena on every client: closes the death UI, takes a screenshot, saves, and runs
    /// ArenaGG after 1.75 seconds.
    /// </summary>
    [PunRPC]
    void RpcArenaOver()
    {

        GameController.instance.hud.deathCountDown.EndCountDown();
        GameController.instance.hud.ShowDisconnectButton(false);
        
        GameController.instance.screenshot.ScreenIt();

        Invoke("ArenaGG", 1.75f);

        GameController.instance.Save();
    }

    
    /// <summary>
    /// Same sequence as RpcArenaOver, but calls GG after the delay.
    /// </summary>
    [PunRPC]
    public void RPCGameOver()
    {

        GameController.instance.hud.deathCountDown.EndCountDown();
        GameController.instance.hud.ShowDisconnectButton(false);

        GameController.instance.screenshot.ScreenIt();

        Invoke("GG", 1.75f);

        GameController.instance.Save();
    }

    /// <summary>
    /// Visual and physics side of death on every client; the death effect and the hidden sprite
    /// follow 1 second later in AnimateDead.
    /// </summary>
    [PunRPC]
    void RpcDead()
    {
        dead = true;
        rigidbody.isKinematic = true;
        collider.enabled = false;


        if (anim.GetBool(Definitions.anim_Move))
        {
            anim.SetBool(Definitions.anim_Move, false);
        }

        GameController.instance.sound.PauseAndResumeCurrentMusic();
        GameController.instance.sound.PlaySfx(Sfx.gameover);
        Invoke("AnimateDead", 1f);

    }

    /// <summary>
    /// Pulls the death effect from the pool whose id is the deathEffect value and parents it to the
    /// player, then hides the sprite. Online, the resurrect object appears only when the owner's
    /// published zone is 0 or above and that zone allows resurrection.
    /// </summary>
    private void AnimateDead()
    {

        GameObject hit = FastPoolManager.GetPool((int)deathEffect, null, false).FastInstantiate();
        hit.transform.SetParent(myTransform, false);

        playerSprite.gameObject.SetActive(false);

        if (!PhotonNetwork.offlineMode) {
            int currentZone = (int)photonView.owner.customProperties["zone"];
            if (currentZone >= 0 && GameController.instance.map.Zone(currentZone).zoneAsset.canResurrect)
            {
                ressurectObject.transform.localPosition = new Vector2(0.25f, 0);
                ressurectObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Reads the current zone before map.Reset so the game-over screen gets its id and survival
    /// flag; -1 and false when there is no zone.
    /// </summary>
    private void ArenaGG()
    {

        Zone zone = GameController.instance.map.CurrentZone;
        bool survival = zone == null ? false : zone.zoneAsset.survival;
        GameController.instance.map.Reset();
        TeleportToTown();
        GameController.instance.hud.ShowGameover(true, zone == null ? -1 : zone.zoneAsset.zoneId, 1, survival);
    }

    private void GG()
    {
        Zone zone = GameController.instance.map.CurrentZone;
        bool survival = zone == null ? false : zone.zoneAsset.survival;
        GameController.instance.map.Reset();
        TeleportToTown();
        GameController.instance.hud.ShowGameover(true, zone == null ? - 1 : zone.zoneAsset.zoneId, 1, survival);
    }

    /// <summary>
    /// Floating numbers for damage, heal and mana come from the same pool and differ only in the
    /// DamageText setter used.
    /// </summary>
    private void DamageText(int damage)
    {
        GameObject hit = FastPoolManager.GetPool(Definitions.kDmgTextPoolId, null, false).FastInstantiate();
        hit.GetComponent<DamageText>().SetDamage(damage, null, false, myTransform.position);
    }

    public void HealText(int damage)
    {
        GameObject hit = FastPoolManager.GetPool(Definitions.kDmgTextPoolId, null, false).FastInstantiate();
        hit.GetComponent<DamageText>().SetHeal(damage, null, false, myTransform.position);
    }

    private void HealManaText(int damage)
    {
        GameObject hit = FastPoolManager.GetPool(Definitions.kDmgTextPoolId, null, false).FastInstantiate();
        hit.GetComponent<DamageText>().SetMana(damage, null, false, myTransform.position);
    }

    public ItemType EquippedWeaponType
    {
        get
        {
            return weapon == null ? ItemType.None : weapon.type;
        }
    }

    public ItemAsset EquippedWeapon
    {
        get
        {
            return weapon; 
        }
    }

    public Vector3 Position
    {
        get
        {
            return myTransform.position;
        }
    }

    public Vector3 LocalPosition
    {
        get
        {
            return myTransform.localPosition;
        }
    }

    /// <summary>
    /// The Photon player ID of this avatar's owner; used as the pet owner id.
    /// </summary>
    public int NetID
    {
        get
        {
            return photonView.owner.ID;
        }
    }

    public PlayerStats Stats
    {
        get
        {
            return stats;
        }
    }

    /// <summary>
    /// Sets the weapon on the trigger and the arm sprite, publishes "weap" (0 when empty) and sets
    /// attack speed. On the owner it blocks attacks and starts the switch delay for the new speed.
    /// </summary>
    private void EquipWeapon(ItemAsset item)
    {
        weaponTrigger.Equip(item);
        weapon = item;

        // Other Equip methods may call this midway through; its Clear and send happen before they
        // add their own key, so the outer update carries only its own key.
        heroProperties.Clear();

        if (weapon == null)
        {
            armSprites[1].sprite = heroBase.armSprite;
            heroProperties["weap"] = 0;
            m_AttackSpeed = 0.5f;
        }
        else
        {
            
            armSprites[1].sprite = weapon.sprite;
            heroProperties["weap"] = weapon.id;
            m_AttackSpeed = weapon.WeaponSpeed;
        }

        if (photonView.isMine)
        {
            canAttack = false;
            Timing.KillCoroutines("_AttackCoolDown");
            Timing.RunCoroutine(_AttackCoolDown(), "_AttackCoolDown");
            Timing.KillCoroutines("_SwitchWeapon");
            Timing.RunCoroutine(_SwitchWeapon(m_AttackSpeed), "_SwitchWeapon");
        }

        PhotonNetwork.player.SetCustomProperties(heroProperties);
    }

    /// <summary>
    /// Writes one slot's stat bonuses into stats; null zeroes them. For rings, only the first ring
    /// property counts, and none is stored when the item has no properties or the slot is empty.
    /// </summary>
    private void SetExtraStats(EquipSlot slot, ItemAsset item)
    {
        if (item == null)
        {
            stats.ExtraMP(slot, 0);
            stats.ExtraHP(slot, 0);
            stats.ExtraStamina(slot, 0);
            stats.ExtraDamage(slot, 0);
            stats.ExtraMDamage(slot, 0);
            stats.ExtraDefense(slot, 0);
            if (slot == EquipSlot.Ring1)
            {
                stats.ring1 = ItemProperty.None;
            }
            else if (slot == EquipSlot.Ring2)
            {
                stats.ring2 = ItemProperty.None;
            }
            return;
        }

        stats.ExtraMP(slot, item.ExtraMP);
        stats.ExtraHP(slot, item.ExtraHP);
        stats.ExtraStamina(slot, item.ExtraStam);
        stats.ExtraDamage(slot, item.ExtraAtk);
        stats.ExtraMDamage(slot, item.ExtraMagicAtk);
        stats.ExtraDefense(slot, item.ExtraDef);
        if (slot == EquipSlot.Ring1)
        {
            if (item.ringProperties.Length > 0)
            {
                stats.ring1 = item.ringProperties[0];
            }
            else
            {
                stats.ring1 = ItemProperty.None;
            }
        }
        else if (slot == EquipSlot.Ring2)
        {
            if (item.ringProperties.Length > 0)
            {
                stats.ring2 = item.ringProperties[0];
            }
            else
            {
                stats.ring2 = ItemProperty.None;
            }
        }
    }

    /// <summary>
    /// Worn hat replaces the hair sprite; taking it off shows hair again and publishes helm 0. The
    /// same asset can't stay as the weapon too, so the weapon is unequipped first.
    /// </summary>
    private void EquipHat(ItemAsset item)
    {
        heroProperties.Clear();
        if (item == null)
        {
            hatSprite.sprite = heroBase.hairSprite;
            heroProperties["helm"] = 0;
        }
        else
        {
            // Removing the same asset from the weapon slot first keeps one item from giving
            // bonuses in two slots.
            if (item == weapon)
            {
                EquipWeapon(null);
            }
            hatSprite.sprite = item.sprite;
            heroProperties["helm"] = item.id;
        }
        SetExtraStats(EquipSlot.Head, item);
        BarsUpdate();
        PhotonNetwork.player.SetCustomProperties(heroProperties);
    }

    /// <summary>
    /// Shield owns armSprites[0]; when removed, the arm falls back to armor's arm sprite or to the
    /// bare race arm.
    /// </summary>
    private void EquipShield(ItemAsset item)
    {
        heroProperties.Clear();
        shield = item;
        
        if (item == null)
        {
            if (armor == null)
            {
                armSprites[0].sprite = heroBase.armSprite;
            }
            else
            {
                armSprites[0].sprite = armor.ArmSprite;
            }
            heroProperties["shield"] = 0;
        }
        else
        {
            if (item == weapon)
            {
                EquipWeapon(null);
            }

            armSprites[0].sprite = item.sprite;
            heroProperties["shield"] = item.id;
        }
        SetExtraStats(EquipSlot.Shield, item);
        BarsUpdate();
        PhotonNetwork.player.SetCustomProperties(heroProperties);
    }

    /// <summary>
    /// Armor sets the body and leg sprites and fills both arms except where a shield or weapon
    /// already draws them; removal resets both arms and legs to race sprites except a shield arm.
    /// </summary>
    private void EquipChest(ItemAsset item)
    {
        heroProperties.Clear();
        armor = item;

        if (item == null)
        {
            armorSprite.sprite = heroBase.bodySprite;
            if (shield == null)
            {
                armSprites[0].sprite = heroBase.armSprite;
            }
            armSprites[1].sprite = heroBase.armSprite;
            legSprites[0].sprite = heroBase.legSprite;
            legSprites[1].sprite = heroBase.legSprite;
            heroProperties["body"] = 0;
        }
        else
        {
            if (item == weapon)
            {
                EquipWeapon(null);
            }

            armorSprite.sprite = item.sprite;
            if (shield == null)
            {
                armSprites[0].sprite = item.ArmSprite;
            }
            
            if (weapon == null)
            {
                armSprites[1].sprite = item.ArmSprite;
            }
            legSprites[0].sprite = item.LegSprite;
            legSprites[1].sprite = item.LegSprite;
            heroProperties["body"] = item.id;
        }
        SetExtraStats(EquipSlot.Body, item);
        BarsUpdate();
        PhotonNetwork.player.SetCustomProperties(heroProperties);
    }

    /// <summary>
    /// Slot 3 is Ring1 and every other slot number is Ring2. Stats are set before CheckRing reads
    /// the ring property back.
    /// </summary>
    private void EquipRing(ItemAsset item, int slot)
    {
        if (slot == 3) {

            if (item != null)
            {
                if (item == weapon)
                {
                    EquipWeapon(null);
                }
            }

            SetExtraStats(EquipSlot.Ring1, item);
            CheckRing1(item);
        }
        else {
            if (item != null)
            {
                if (item == weapon)
                {
                    EquipWeapon(null);
                }
            }

            SetExtraStats(EquipSlot.Ring2, item);
            CheckRing2(item);
        }
        
        BarsUpdate();
    }
    
    /// <summary>
    /// Replaces the slot's regen routine: the old one is always killed, and a new one starts only
    /// for HPRegen or MPRegen, ticking at the item's interval.
    /// </summary>
    private void CheckRing1(ItemAsset item)
    {
        Timing.KillCoroutines(ring1routine);
        if (stats.ring1 == ItemProperty.HPRegen)
        {
            Timing.RunCoroutine(_RegenHP(item.interval), ring1routine);
        } else if (stats.ring1 == ItemProperty.MPRegen)
        {
            Timing.RunCoroutine(_RegenMP(item.interval), ring1routine);
        }
    }


    private void CheckRing2(ItemAsset item)
    {
        Timing.KillCoroutines(ring2routine);
        if (stats.ring2 == ItemProperty.HPRegen)
        {
            Timing.RunCoroutine(_RegenHP(item.interval), ring2routine);
        }
        else if (stats.ring2 == ItemProperty.MPRegen)
        {
            Timing.RunCoroutine(_RegenMP(item.interval), ring2routine);
        }
    }

    /// <summary>
    /// Pushes current and max values to all three bars; used after equipment changes maxima.
    /// </summary>
    private void BarsUpdate()
    {
        GameController.instance.hud.hp.UpdateValues(stats.currentHP, stats.MaxHP);
        GameController.instance.hud.mp.UpdateValues(stats.currentMP, stats.MaxMP);
        GameController.instance.hud.stamina.UpdateValues(stats.currentStamina, stats.MaxStamina);
    }


    /// <summary>
    /// Remote-copy version of EquipChest, driven by the owner's "body" property. With armor, arm[1]
    /// is left unchanged; arm[0] uses the armor arm only when no shield id is cached.
    /// </summary>
    public void UpdateArmorSprite()
    {
        int bodyItemId = (int)photonView.owner.customProperties["body"];
        if (bodyItemId == 0)
        {
            armorSprite.sprite = heroBase.bodySprite;
            if (shieldId == 0)
            {
                armSprites[0].sprite = heroBase.armSprite;
            }
            if (weaponId == 0)
            {
                armSprites[1].sprite = heroBase.armSprite;
            }
            legSprites[0].sprite = heroBase.legSprite;
            legSprites[1].sprite = heroBase.legSprite;
        }
        else
        {
            ItemAsset item = GameController.instance.itemList.Item(bodyItemId);
            armorSprite.sprite = item.sprite;
            if (shieldId == 0)
            {
                armSprites[0].sprite = item.ArmSprite;
            }
            
            legSprites[0].sprite = item.LegSprite;
            legSprites[1].sprite = item.LegSprite;
        }
    }

    /// <summary>
    /// Remote copy: helm id 0 shows race hair, otherwise the listed item's sprite.
    /// </summary>
    public void UpdateHelmSprite()
    {
        int helmItemId = (int)photonView.owner.customProperties["helm"];
        if (helmItemId == 0)
        {
            hatSprite.sprite = heroBase.hairSprite;
        }
        else {
            hatSprite.sprite = GameController.instance.itemList.Item(helmItemId).sprite;
        }
    }

    /// <summary>
    /// Remote copy: caches weaponId for UpdateArmorSprite and keeps weapon and weaponTrigger in
    /// step with the owner's "weap" property.
    /// </summary>
    public void UpdateWeaponSprite()
    {
        weaponId = (int)photonView.owner.customProperties["weap"];
        if (weaponId == 0)
        {
            armSprites[1].sprite = heroBase.armSprite;
            weapon = null;
        } else
        {
            weaponTrigger.Weapon = GameController.instance.itemList.Item(weaponId);
            armSprites[1].sprite = weaponTrigger.Weapon.sprite;
            weapon = weaponTrigger.Weapon;
        }
    }
    
    /// <summary>
    /// Remote copy: caches shieldId; with no shield, the arm falls back to the armor arm read from
    /// "body", or to the race arm.
    /// </summary>
    public void UpdateShieldSprite()
    {
        shieldId = (int)photonView.owner.customProperties["shield"];
        if (shieldId == 0)
        {
            int armor = (int)photonView.owner.customProperties["body"];
            if(armor == 0) {
                armSprites[0].sprite = heroBase.armSprite;
            } else {
                armSprites[0].sprite = GameController.instance.itemList.Item(armor).ArmSprite;
            }
        }
        else
        {
            armSprites[0].sprite = GameController.instance.itemList.Item(shieldId).sprite;
        }
    }

    /// <summary>
    /// True offline as well as for the owner, so offline play treats every local avatar as owned.
    /// </summary>
    private bool IsMine
    {
        get
        {
            return PhotonNetwork.offlineMode || photonView.isMine;
        }
    }

    /// <summary>
    /// Owner or offline only; ring immunity to Poison or Fatigue in either slot blocks that status.
    /// Accepted statuses go to the HUD with duration 10.
    /// </summary>
    public void AddStatus(UnitStatus stat)
    {
        if (IsMine)
        {
            if (stat == UnitStatus.Poison)
            {
                if (stats.ring1 == ItemProperty.PoisonImmune || stats.ring2 == ItemProperty.PoisonImmune)
                {
                    return;
                }
            }
            if (stat == UnitStatus.Fatigue)
            {
                if (stats.ring1 == ItemProperty.FatigueImmue || stats.ring2 == ItemProperty.FatigueImmue)
                {
                    return;
                }
            }

            GameController.instance.hud.status.AddStatus(stat, 10);
        }
    }

    public void RemoveStatus(UnitStatus stat)
    {
        GameController.instance.hud.status.RemoveStatus(stat);
    }

    /// <summary>
    /// Plays locally right away and sends to the others, rather than round-tripping through the
    /// network.
    /// </summary>
    public void ShowEmote(int emote)
    {
        RpcShowEmote(emote);
        photonView.RPC("RpcShowEmote", PhotonTargets.Others, emote);
    }

    /// <summary>
    /// StopAllCoroutines cancels only Unity coroutines on this component, so an earlier HideEmote
    /// can't hide the new emote early; Timing coroutines keep running.
    /// </summary>
    [PunRPC]
    void RpcShowEmote(int emote)
    {
        GameController.instance.sound.PlaySfx(Sfx.emote);
        this.emote.sprite = GameController.instance.hud.chat.EmoteAtIndex(emote);
        this.emote.gameObject.SetActive(true);
        emoteTransform.DOShakeScale(4, 0.5f, 10, 90, true);

        this.StopAllCoroutines();
        StartCoroutine(HideEmote());
    }

    /// <summary>
    /// One cached wait object reused by every HideEmote.
    /// </summary>
    private WaitForSeconds emoteWait = new WaitForSeconds(4.5f);

    IEnumerator HideEmote()
    {
        yield return emoteWait;

        emote.gameObject.SetActive(false);
    }
}

/*
 * Acts as the scene's single hub, holding references to the other controllers, the spawned player
 * and the current character, and driving game start, reset, save and quit. Awake makes the first
 * instance the singleton and runs Setup, which randomizes the ObscuredTypes crypto keys, loads or
 * creates the player id and restores persisted flags from ES2 tags. Start then runs the gem and
 * account-age checks and uploads the save file. StartGame builds the zone before the player, and
 * Reset tears both down back to the menu state. The static ObscuredBool flags are shared through
 * the class, while their ES2 tags carry them between runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.CrashLog;
using System.Collections;
using Debug = UnityEngine.Debug;

public class GameController : MonoBehaviour {

    /// <summary>
    /// When true, the hub survives scene loads; both the lazy getter and Awake check it.
    /// </summary>
    public bool dontDestoryOnLoad = false;

    private static GameController _instance = null;

	public static bool ALPHA = false;

	public static bool newAcc;

	/// <summary>
	/// These flags are ObscuredBool, so their in-memory value is kept encrypted. Setup raises them
	/// from ES2 tags and FreeWilly lowers them again.
	/// </summary>
	public static ObscuredBool TradeLock;

    public static ObscuredBool AdFlood;

	public static ObscuredBool LockDown;

    public static ObscuredBool fingHacker;

    public static ObscuredBool ufo;

	public ItemAsset coinCurrency;

	public ItemAsset survivalCurrency;

	public PlayerController player;

	public SoundController sound;

	public HudController hud;

	public DropManager dropManager;

	public ItemAssetList itemList;

	public UnitsAssetList unitsList;

	public UndiscardableItemAssetList undiscardlist;

    public Map map;

	public NetworkManager networkManager;

	public GameObject playerPrefab;

	public LanguageController lang;

	public TakeScreenShot screenshot;

	public TimeController time;

	public TownController town;

	public ServerController server;

	public BackgroundController background;

	public GoodsController goods;

	public TrapsAssetList traps;

	public PPPP pppp;

	public FriendsController friends;

	public AdPromoController adPromo;

	public TutorialController tutorial;

	public SurvivalWeather suvivalWeather;

    public SocialController social;

    [HideInInspector()]
    public TradeNode myTradeNode;

    public TradeController trade;

	public enum GameState
	{
		Playing,
		Menu
	}
	
	private GameState currentState;

	public Character hero;

	public int playerSlot;

	public string uid;

	/// <summary>
	/// Finds the scene's GameController on first access, so other objects can reach the hub even
	/// before its Awake has run.
	/// </summary>
	public static GameController instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = GameObject.FindObjectOfType<GameController>();
			
				// Tell unity not to destroy this object when loading a new scene!

                if (_instance.dontDestoryOnLoad)
                {
				    DontDestroyOnLoad(_instance.gameObject);
                }
			}
		
			// Return the GameObject instance
			return _instance;
		}
	}

	public static bool UFO
	{
		get { return ufo; }
	}
	
	/// <summary>
	/// Setup runs before _instance is assigned. Any further copy that is not the stored instance
	/// destroys its whole GameObject, so only one hub stays alive.
	/// </summary>
	void Awake()
	{
		if(_instance == null)
		{
			// If I am the first instance, make me the Singleton
			Setup();
			_instance = this;

            if (dontDestoryOnLoad)
            {
			    DontDestroyOnLoad(this);
            }
		}
		else
		{
			// If a Singleton already exists and you find
			// another reference in scene, destory it!
			if(this != _instance)
				Destroy(this.gameObject);
		}
	}

	void Start()
	{
		MyAnalytics.LogSuccess(Application.bundleIdentifier);

		// A zero gem price on the item with this id stores a persistent tag, which FukNut later
		// reports.
		if (itemList.Item(-199992).gemPrice == 0)
			ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=fuknut");

		CheckYouMFER();

		SaveTest();

		if (Definitions.XIAOMI)
		{
			hud.miWarn.SetActive(true);
			// Invoke finds the method by name, so this string must match HideMiWarn; the warning
			// hides after 3 seconds.
			Invoke("HideMiWarn", 3f);
		}
	}

	void HideMiWarn()
	{
		hud.miWarn.SetActive(false);
	}
	
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
			hud.ShowQuit();
    }
	
	public bool Playing
	{
		get { return currentState == GameState.Playing; }
	}

	/// <summary>
	/// Saves locally without a cloud sync, then writes the sync marker so NeedSync is true on the
	/// next launch.
	/// </summary>
	public void Quit()
	{
		if (player != null)
			DoSave(false);

		 RequireSync(true);

		Application.Quit();
	}

	/// <summary>
	/// Only the existence of sy.es matters; its stored bool is never read here.
	/// </summary>
	public void RequireSync(bool req)
	{
		if (req)
			ES2.Save<bool>(true,  "sy.es");
		else
			ES2.Delete("sy.es");
	}

	public bool NeedSync
	{
		get { return ES2.Exists("sy.es"); }
	}

	public void Menu()
	{
		currentState = GameState.Menu;
	}

    private void CheckYouMFER()
    {
        if (Definitions.FakeFuck())
            goods.ManWTF(); 

		// Because && binds tighter than ||, ufo is set either for an account under 5 days old
		// whose HUD gem text exceeds 5000, or for stored Gems above 4000 at any age. For example,
		// a 10-day-old account with 4500 Gems is flagged. int.Parse throws if the HUD text is not
		// numeric.
		if (HowOldAreYou() < 5.0 && int.Parse(hud.uiGems.inGameGemCount.text) > 5000 || goods.Gems > 4000)
            ufo = true;

        // Runs only for accounts not already flagged that have no purchase. Under one day old with
        // more than 150 Gems triggers ManWTF, and so do the gem limits above; both checks can fire
        // in one call.
        if (fingHacker == false && !goods.Purchased())
        {
            if (HowOldAreYou() < 1.0 && goods.Gems > 150)
                goods.ManWTF();
            
            if (int.Parse(hud.uiGems.inGameGemCount.text) > 5000 || goods.Gems > 4000)
            {
                MyAnalytics.LogWTF(instance.uid, "CheckYouMFER");
                goods.ManWTF();
            }
        }
    }
	
	void OnApplicationQuit()
	{
		// Offline sessions have no connection to close.
		if (!PhotonNetwork.offlineMode)
			networkManager.Disconnect();
	}

	public void Restart()
	{
		SceneManager.LoadScene(0);
	}

	/// <summary>
	/// Switching to the menu state first makes Playing false, so StartGame can run again. The pet
	/// is unsummoned before the player object is destroyed.
	/// </summary>
	public void Reset()
	{
		Menu();

		if (player != null)
		{
			player.UnsummonPet(0, true);
			Destroy(player.gameObject);
		}

		AdManager.instance.Reset();

		hud.deathCountDown.EndCountDown();

		hud.ShowDisconnectButton(false);

		map.Reset();

		time.Reset();

		background.Reset();

		hud.status.Reset();

		hud.playerIndicator.Reset();

		town.Reset();

		hud.friendRequest.Clear();

		hud.playerList.Hide();

		NetworkManager.resumeWipe = false;

        trade.Clear();
	}

	public void LoadLastSave()
	{
		player.ReloadEquipmentFromSave();
	}

	public void Save()
	{
		DoSave();
	}

	public void SaveNoSync()
	{
		DoSave(false);
	}

    /// <summary>
    /// Nothing is saved while no player exists. Quit and SaveNoSync pass false, which skips the
    /// social cloud save.
    /// </summary>
    private void DoSave(bool cloud = true)
	{
		if (player != null)
		{
            hud.inventory.Save();

            if(cloud)
            {
            social.LoadAndSaveToCloud();
            }
		}

	}

	public void Rate()
	{
		GameController.instance.sound.PlayClick();

		MyAnalytics.LogClick("Rate","Click");
		
		// On Android the Amazon check comes before the Xiaomi check. Any platform other than
		// Android or iPhone opens the Windows store page.
		if (Application.platform == RuntimePlatform.Android)
		{
            if (Definitions.AMAZON)
                Application.OpenURL("amzn://apps/android?p=" + Application.bundleIdentifier);
            else if (Definitions.XIAOMI)
                Application.OpenURL("http://app.mi.com/details?id=com.talvoria.pixelsurvival2.mi");
            else
				Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.OpenURL("https://itunes.apple.com/app/pixel-survival-game-2/id1151562905?ls=1&mt=8");
		}
		else
		{
			Application.OpenURL("ms-windows-store://pdp/?ProductId=9nblggh4nth7");
		}
	}

	/// <summary>
	/// Opens the same store pages as Rate and differs only in its analytics label.
	/// </summary>
	public void UpdateNow()
	{
		GameController.instance.sound.PlayClick();

		MyAnalytics.LogClick("UpdateVersionCheck","Click");
		
		if (Application.platform == RuntimePlatform.Android)
		{
            if (Definitions.AMAZON)
                Application.OpenURL("amzn://apps/android?p=" + Application.bundleIdentifier);
            else if (Definitions.XIAOMI)
                Application.OpenURL("http://app.mi.com/details?id=com.talvoria.pixelsurvival2.mi");
            else
				Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.OpenURL("https://itunes.apple.com/app/pixel-survival-game-2/id1151562905?ls=1&mt=8");
		}
		else
		{
			Application.OpenURL("ms-windows-store://pdp/?ProductId=9nblggh4nth7");
		}
	}

	/// <summary>
	/// The key includes playerSlot, so each slot resumes its own zone.
	/// </summary>
	public void SaveZone(int zoneid)
	{
		ES2.Save<int>(zoneid, "cload_" + playerSlot);
	}

	public void DeleteZoneSave()
	{
		ES2.Delete("cload_" + playerSlot);
	}

	/// <summary>
	/// Returns -1 when the slot has no saved zone, which InitTheZone treats as a town start.
	/// </summary>
	public int CheckSavedZone()
	{
		if (ES2.Exists("cload_" + playerSlot))
			return ES2.Load<int>("cload_" + playerSlot);
		else
			return -1;
	}

	/// <summary>
	/// A saved zone is only used offline; online sessions always begin in town.
	/// </summary>
	private void InitTheZone()
	{
		if (PhotonNetwork.offlineMode)
		{
			int savedZone = CheckSavedZone();
			
			if (savedZone != -1) // load the zone
			{
				map.Zone(savedZone).Init(true);
			}
			else
				town.Init(true);				
		}
		else
			town.Init(true);
	}

	private void LogTheGame()
	{
		if (PhotonNetwork.offlineMode)
		{
			if (Hacker())
				MyAnalytics.LogClick("hacker_offline","Game");
			else
				MyAnalytics.LogClick("offline","Game");
		}
		else
		{
			if (Hacker())
				MyAnalytics.LogClick("hacker_online","Game");
			else
				MyAnalytics.LogClick("online","Game");
		}

	}

	public bool charInited = false;

	/// <summary>
	/// charInited is set before spawning and reset to false on each failure path before the
	/// exception. Online spawning goes through PhotonNetwork.Instantiate with the prefab name
	/// "Player" in group 0. hero must already be set, because its race index selects the race
	/// asset.
	/// </summary>
	private void InitThePlayer()
	{
		charInited = true;

		GameObject p_Player = null;
		
		if(PhotonNetwork.offlineMode)
		{
			try
			{
				p_Player = Instantiate(playerPrefab, town.entry.position, Quaternion.identity) as GameObject;
			}
			catch (MissingReferenceException)
			{
				charInited = false;
				throw new MissingReferenceException("Player failed to init");
			}

			if (p_Player == null)
			{
				charInited = false;
				throw new MissingReferenceException("single player null " + playerPrefab);
			}
		}
		else
		{
			p_Player = PhotonNetwork.Instantiate("Player", town.entry.position, Quaternion.identity, 0);
			
			if (p_Player == null)
			{
				charInited = false;
				throw new MissingReferenceException("multi player null");
			}
		}

		
		if (hero == null)
		{
			charInited = false;
			throw new MissingReferenceException("hero null");
		}

		player = p_Player.GetComponent<PlayerController>();
		player.InitCharacter(hud.characterCreate.RaceAssetAtIndex(hero.race));
	}

	/// <summary>
	/// The Playing guard turns repeated calls into no-ops. The state becomes Playing before the HUD
	/// and player are set up, so an exception from InitThePlayer leaves it Playing and skips
	/// logging, the sound and the newAcc reset.
	/// </summary>
	public void StartGame()
	{
		if (Playing == false)
		{
			InitTheZone();
			
			currentState = GameState.Playing;
			
			hud.StartGame();

			InitThePlayer();

            LogTheGame();
			
			sound.PlaySfx(Sfx.bossEnd);

			newAcc = false;
		}
	}

	public bool FukNut
	{
		get { return ES2.Exists(Definitions.m_CharacterSavePath + "&tag=fuknut"); }
	}

	public void Suicide()
	{
		sound.PlayClick();

		if (map.myCurrentZone != -1)
			hud.yesNoPrompt.ShowPrompt(instance.lang.Translate("Suicide?"), player.Suicide, instance.lang.Translate(Definitions.kYes), null, instance.lang.Translate(Definitions.kNo));

	}

	/// <summary>
	/// Clears the hacker flag and its tags. Only ufoFree also lowers ufo, LockDown, AdFlood and
	/// TradeLock and deletes their tags.
	/// </summary>
	public void FreeWilly(bool ufoFree = false)
	{
		fingHacker = false;

		ES2.Delete(Definitions.m_CharacterSavePath + "&tag=confirmhack");

		ES2.Delete(Definitions.m_CharacterSavePath + "&tag=fuknut");

		if (ufoFree)
        {
			ufo = false;

            ES2.Delete(Definitions.m_CharacterSavePath + "&tag=ufo");

            LockDown = false;

            ES2.Delete(Definitions.m_CharacterSavePath + "&tag=ldown");

            AdFlood = false;

            ES2.Delete(Definitions.m_CharacterSavePath + "&tag=adflood");

            TradeLock = false;

            ES2.Delete(Definitions.m_CharacterSavePath + "&tag=trlk");
        }
	}

	public void InventoryFucker()
	{
		ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=invfk");
	}

	public void CombineFucker()
	{
		ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=comfk");
	}

	public bool IsCombineFucker()
	{
		return ES2.Exists(Definitions.m_CharacterSavePath + "&tag=comfk");
	}

	public bool IsInventoryFucker()
	{
		return ES2.Exists(Definitions.m_CharacterSavePath + "&tag=invfk");
	}

	public void Hack()
	{
		ES2.Save<bool>(true, "h.es");


		ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=hakfk");

		MyAnalytics.LogWTF(instance.uid, "ScoreHacker");
	}

	public void BackToTown()
	{
		Save();

		player.TeleportToTown();
	}

	public void PotentialPurchaseHack()
	{
		ES2.Save<bool>(true, "pp.es");
	}


	/// <summary>
	/// True if the in-memory flag, the file check in PotentialHack or a saved hacker tag says so.
	/// </summary>
	public bool Hacker()
	{
		if (fingHacker || PotentialHack() || ES2.Exists(Definitions.m_CharacterSavePath + "&tag=hacker"))
			return true;
		else
			return false;
	}

	/// <summary>
	/// p.es overrides h.es. With both files present the result is false; with only h.es it is true;
	/// with neither it is false.
	/// </summary>
	public bool PotentialHack()
	{
		bool h = ES2.Exists("h.es");
		bool p = ES2.Exists("p.es");

		if (p)
			return false;

		if (h)
			return true;

		return false;
	}

	/// <summary>
	/// Random.Range with int arguments excludes its maximum, so the numeric keys fall in 3412 to
	/// 81022 and the bool key in 0 to 254. Outside the OSX editor Unity logging is switched off;
	/// inside it, analytics logging is switched off instead.
	/// </summary>
	void Setup()
	{
		Application.targetFrameRate = 30;

		currentState = GameState.Menu;

		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt.SetNewCryptoKey (UnityEngine.Random.Range (3412, 81023));
		
		CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat.SetNewCryptoKey (UnityEngine.Random.Range (3412, 81023));
		
		CodeStage.AntiCheat.ObscuredTypes.ObscuredBool.SetNewCryptoKey((byte)UnityEngine.Random.Range(0,255));
		
		CodeStage.AntiCheat.ObscuredTypes.ObscuredString.SetNewCryptoKey ("newKey" + UnityEngine.Random.Range (3412, 81023));

        if (Application.platform == RuntimePlatform.OSXEditor)
            MyAnalytics.logging = false;
        else
        {
            Debug.logger.logEnabled = false;
        }

        CrashReporting.Init("YOUR_CRASH_REPORTING_APP_ID", Definitions.BuildVersion, String.Empty);

        // Must run before the firstgame tag is used, because a new account gets its timestamp
        // here.
        GeneratePlayerID();

        if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=confirmhack"))
            fingHacker = true;
        
        if (ES2.Exists("p.es"))
            ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=purchased");

        // A nonzero FirstGame value in PlayerPrefs overwrites the firstgame tag that HowOldAreYou
        // reads.
        if (PlayerPrefs.GetInt("FirstGame", 0) != 0)
            ES2.Save<int>((int)PlayerPrefs.GetInt("FirstGame"), Definitions.m_CharacterSavePath + "&tag=firstgame");

       

        if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=did") == false)
            ES2.Save<string>(SystemInfo.deviceUniqueIdentifier, Definitions.m_CharacterSavePath + "&tag=did");

        if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=adflood"))
            AdFlood = true;

        if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=ldown"))
            LockDown = true;

        if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=trlk"))
            TradeLock = true;

        

        // The coroutine keeps running for the life of this object once it starts.
        if (fingHacker)
            StartCoroutine(YouFuckingIdiot());

        // Precedence makes this either a signature hash that differs from the expected value in a
        // build that is neither Xiaomi nor Amazon, or an existing ufo tag. In both cases the tag
        // is saved again.
        if (!Definitions.XIAOMI && !Definitions.AMAZON && GetSignatureHash() != -320161230 || ES2.Exists(Definitions.m_CharacterSavePath + "&tag=ufo"))
        {
            ufo = true;

            ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=ufo");
        }

        // Xiaomi builds are flagged only when both the MD5 comparison of a value derived from the
        // hash and the direct hash comparison fail.
        if (Definitions.XIAOMI && Helpers.Md5Sum(GetSignatureHash() - 108 + "flyingufo") != "2ffe51584e13ea984187b5616eb4aea4" && GetSignatureHash() != -320161230)
        {
            ufo = true;

            ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=ufo");
        }
    }

    /// <summary>
    /// Uses AndroidJavaClass to reach the current activity's PackageManager and returns the Java
    /// hashCode of the first signing signature. It returns 0 when there are no signatures or any
    /// call throws. The using blocks release each Java reference.
    /// </summary>
    public static int GetSignatureHash()
    {
        try
        {
            using (AndroidJavaClass contextCls = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject context = contextCls.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    using (AndroidJavaObject packageMngr = context.Call<AndroidJavaObject>("getPackageManager"))
                    {
                        string packageName = context.Call<string>("getPackageName");
                        int GET_SIGNATURES = packageMngr.GetStatic<int>("GET_SIGNATURES");
                        using (AndroidJavaObject packageInfo = packageMngr.Call<AndroidJavaObject>("getPackageInfo", packageName, GET_SIGNATURES))
                        {
                            AndroidJavaObject[] signatures = packageInfo.Get<AndroidJavaObject[]>("signatures");
                            if (signatures != null && signatures.Length > 0)
                            {
                                int hashCode = signatures[0].Call<int>("hashCode");
                                return hashCode;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            return 0;
        }

        return 0;
    }

    public double HowOldAreYou()
    {
        // Dividing by 86400.0 keeps the fraction, so 129600 seconds since the first game gives 1.5
        // days.
        return (Helpers.GetTimeStamp() - ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=firstgame")) / 86400.0;
    }

	/// <summary>
	/// First waits 900 seconds. Each round then saves locally and disconnects when online, and
	/// shows an ad in every mode. The next wait is random in 180 to 899 seconds. The loop only ends
	/// with the object.
	/// </summary>
	IEnumerator YouFuckingIdiot()
    {
        int interval = 900;

        while (true)
        {
            yield return new WaitForSeconds(interval);

            if (!PhotonNetwork.offlineMode)
            {
                SaveNoSync();
                networkManager.Disconnect();
            }

            AdManager.instance.ShowAdWithCallback(null);
            
            interval = UnityEngine.Random.Range(180, 900);
        }
    }

	public void SaveTest()
	{
        // A missing dds key defaults to 1, so the upload runs unless the value has been set to
        // something else.
        if (PlayerPrefs.GetInt("dds", 1) == 1)
        {
            StartCoroutine(ES2SaveToPHP());
        }
	}

    /// <summary>
    /// Uploads the raw bytes of the whole character save file, encrypted, with the uid as both file
    /// name and tag.
    /// </summary>
    IEnumerator ES2SaveToPHP()
    {
        string myURL = "https://talvoria.com/app/PSG2S.php";

        ES2Web web = new ES2Web(myURL);
        web.settings.encrypt = true;
        web.settings.webPassword = "YOUR_WEB_PASSWORD";
        web.settings.webUsername = "YOUR_WEB_USERNAME";
        web.settings.webFilename = GameController.instance.uid;
        web.settings.tag = GameController.instance.uid;
        byte[] data = ES2.LoadRaw(Definitions.m_CharacterSavePath);
        yield return StartCoroutine(web.UploadRaw(data));
    }
	
	/// <summary>
	/// Only a missing _userid tag creates a new id. The id is also stored as _oid, together with a
	/// firstgame timestamp; existing accounts just load the id.
	/// </summary>
	private void GeneratePlayerID()
	{
        if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=_userid") == false)
        {
			newAcc = true;

            DateTime now = DateTime.Now;  
			
			// The date parts are appended without padding, so the length varies. For example, hour
			// 9 and minute 5 add "95", followed by a random 1 to 999, "_", a random 0 to 999 and
			// the seconds.
			uid = (now.Year - 2000).ToString();
			uid += now.Month.ToString();
			uid += now.Day.ToString();
			uid += now.Hour.ToString();
			uid += now.Minute.ToString();
			uid += UnityEngine.Random.Range(1, 1000);
			uid += "_" + UnityEngine.Random.Range(0, 1000);
			uid += now.Second.ToString();

		    ES2.Save<string>(uid, Definitions.m_CharacterSavePath + "&tag=_userid");
            ES2.Save<string>(uid, Definitions.m_CharacterSavePath + "&tag=_oid");
            ES2.Save<int>((int)Helpers.GetTimeStamp(), Definitions.m_CharacterSavePath + "&tag=firstgame");
		}
		else
		{
			newAcc = false;

            uid = ES2.Load<string>(Definitions.m_CharacterSavePath + "&tag=_userid");
		}
	}
}

using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.SocialPlatforms;

using SimpleJSON;
using CreativeSpore.RpgMapEditor;
using Facebook.Unity;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Bridges Google Play Games cloud saves, leaderboard and achievements, Facebook sharing and
/// Android share intents; Amazon and Xiaomi builds skip every Google Play call, and Xiaomi builds
/// skip Facebook too.
/// </summary>
public class SocialController : MonoBehaviour {

	private const string scoreBoardId = "YOUR_LEADERBOARD_ID";
	private const string filename = "cloudsave";

	public Texture2D saveImage;
	[SerializeField]
	private Button fbShareButton;
	private string shareLink;
	/// <summary>
	/// Tracks the cloud write in flight so a second SaveToCloud call is dropped until
	/// OnSavedGameWritten clears it.
	/// </summary>
	private bool load, save;
	//declare the saved game as an object that will hold the metadata of the file we load
	private ISavedGameMetadata savedGame;
	private bool syncing;
	/// <summary>
	/// Set by the open callbacks and passed to CommitUpdate and ReadBinaryData; it becomes null
	/// when an open fails, so later reads or writes receive null metadata.
	/// </summary>
	private ISavedGameMetadata CloudSavedGameMetaData;

	private string filenameTest = "cloudsavetest";

	private string subject = "Pixel Survival Game 2";
	private string body;

	void Awake () {

	}

	void Start () {

		// The share text ends with a store link for the build's own market, so Amazon and Xiaomi
		// players are never sent to Google Play.
		if (Definitions.AMAZON) {
			body = " - http://www.amazon.com/gp/mas/dl/android?p=" + Application.bundleIdentifier;
		} else if (Definitions.XIAOMI) {
			body = " - http://app.mi.com/details?id=com.talvoria.pixelsurvival2.mi";
		} else {
			body = " - https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier;
		}

		// Xiaomi builds never touch the Facebook SDK; their share buttons go to ShareOthers
		// instead.
		if (!Definitions.XIAOMI) {
			if (!FB.IsInitialized) {

				FB.Init (InitCallback, OnHideUnity);
			} else {
				FB.ActivateApp ();
			}
		}

		StartGoogle ();

		// This runs after StartGoogle, so the test filename takes the player's uid only once
		// Google setup has been requested.
		filenameTest = GameController.instance.uid;

	}	

	void StartGoogle () {
		// Saved games must be enabled in the configuration before Activate, or the SavedGame
		// client cannot open files.
		if (!Definitions.AMAZON && !Definitions.XIAOMI) {
			// enables saving game progress
			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder ()
				.EnableSavedGames ()
				.Build ();

			// Activate the Google Play Games platform
			PlayGamesPlatform.InitializeInstance (config);
			PlayGamesPlatform.Activate ();

		}

		if (Definitions.AMAZON) {
			shareLink = "http://www.amazon.com/gp/mas/dl/android?p=" + Application.bundleIdentifier;
		} else if (Definitions.XIAOMI) {
			shareLink = "http://app.mi.com/details?id=com.talvoria.pixelsurvival2.mi";
		} else {
			shareLink = "https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier;
		}

		if (!Definitions.AMAZON && !Definitions.XIAOMI) {
			// Authenticate and register a ProcessAuthentication callback
			// This will prompt the user for permission to access their Google Play account
			PlayGamesPlatform.Instance.Authenticate (GoogleAuthenticated);
		}
	}

	void OnApplicationPause (bool pause) {
	}

	/// <summary>
	/// Opens the cloud file named by the uid and, if it succeeds, writes it over the local
	/// character save and reloads inventory, equipment, storage and goods.
	/// </summary>
	public void LoadSaveFromUID (string uid) {
		if (Definitions.XIAOMI || Definitions.AMAZON) {
			return;
		}
		if (PlayGamesPlatform.Instance.IsAuthenticated ()) {
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			// When the cached and network copies conflict, the one with the longest playtime wins,
			// so the copy with less playtime is discarded without asking.
			savedGameClient.OpenWithAutomaticConflictResolution (uid, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, LoadSaveMetaDataUIDCallback);
		}
	}

	private void LoadSaveMetaDataUIDCallback (SavedGameRequestStatus status, ISavedGameMetadata game) {
		if (status == SavedGameRequestStatus.Success) {
			LoadGameUIDData (game);
		}
	}

	private void LoadGameUIDData (ISavedGameMetadata meta) {
		//get a saved game client
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		//request a read of the binary data from the game we loaded
		savedGameClient.ReadBinaryData (meta, OnSavedGameDataUIDRead);
	}

	private void OnSavedGameDataUIDRead (SavedGameRequestStatus status, byte[] data) {
		//as long as all goes well, and there is a save to restore
		if (status == SavedGameRequestStatus.Success && data != null && data.Length > 0) {
			// The cloud bytes replace the local character save before any reload, because every
			// Load below reads from that file.
			ES2.SaveRaw (data, Definitions.m_CharacterSavePath);
			// A restored save carrying the confirmhack tag marks this session as a hacker.
			if (ES2.Exists (Definitions.m_CharacterSavePath + "&tag=confirmhack")) {
				GameController.fingHacker = true;
			}
			GameController.instance.hud.inventory.Load ();
			GameController.instance.hud.inventory.LoadEquipment ();
			//load data from game
			GameController.instance.hud.storage.Load ();
			GameController.instance.goods.RefreshFromSave ();
		}
	}

	private void LoadSaveMetaData () {
		if (Definitions.XIAOMI || Definitions.AMAZON) {
			return;
		}
		if (PlayGamesPlatform.Instance.IsAuthenticated ()) {
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			savedGameClient.OpenWithAutomaticConflictResolution (filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, LoadSaveMetaDataCallback);
		}
	}

	/// <summary>
	/// Same open as LoadSaveMetaData, but a successful open goes straight on to reading the cloud
	/// data.
	/// </summary>
	private void LoadSaveMetaDataAndRestore () {
		if (PlayGamesPlatform.Instance.IsAuthenticated ()) {
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			savedGameClient.OpenWithAutomaticConflictResolution (filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, LoadSaveMetaDataAndRestoreCallback);
		}
	}

	private void LoadSaveMetaDataCallback (SavedGameRequestStatus status, ISavedGameMetadata game) {
		//status will help us determine if we were able to load the saved game sucessfully
		if (status == SavedGameRequestStatus.Success) {
			CloudSavedGameMetaData = game;
		} else {
			CloudSavedGameMetaData = null;
		}
	}

	private void LoadSaveMetaDataAndRestoreCallback (SavedGameRequestStatus status, ISavedGameMetadata game) {
		//status will help us determine if we were able to load the saved game sucessfully
		if (status == SavedGameRequestStatus.Success) {
			CloudSavedGameMetaData = game;
			LoadGameData ();
		} else {
			CloudSavedGameMetaData = null;
		}
	}

	public void LoadAndSaveToCloud () {
		if (PlayGamesPlatform.Instance.IsAuthenticated ()) {
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			savedGameClient.OpenWithAutomaticConflictResolution (filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, LoadAndSaveToCloudCallback);
		}
	}

	/// <summary>
	/// The cloud file must be opened before each commit, since CommitUpdate needs the metadata
	/// returned by that open.
	/// </summary>
	private void LoadAndSaveToCloudCallback (SavedGameRequestStatus status, ISavedGameMetadata game) {
		//status will help us determine if we were able to load the saved game sucessfully
		if (status == SavedGameRequestStatus.Success) {
			CloudSavedGameMetaData = game;
			SaveToCloud ();
		} else {
			CloudSavedGameMetaData = null;
		}
	}

	/// <summary>
	/// Uploads the whole local character save as raw bytes; the metadata update is empty, so no
	/// description, image or playtime is sent.
	/// </summary>
	public void SaveToCloud ()
	{
		if (Definitions.XIAOMI || Definitions.AMAZON) {
			return;
		}
		if (syncing) {
			return;
		}
		// Set before the asynchronous commit; only OnSavedGameWritten resets it, so a commit that
		// never calls back blocks all later saves.
		syncing = true;

		//get a saved game client
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder ();

		SavedGameMetadataUpdate updatedMetadata = builder.Build ();

		//grab the data to write
		byte[] savedData = ES2.LoadRaw (Definitions.m_CharacterSavePath);
		//write the saved game to the cloud
		savedGameClient.CommitUpdate (CloudSavedGameMetaData, updatedMetadata, savedData, OnSavedGameWritten);
	}

	public void OnSavedGameWritten (SavedGameRequestStatus status, ISavedGameMetadata game) {

		//indicate that we are no longer in the middle of synching the saved game
		syncing = false;

		if (status == SavedGameRequestStatus.Success) {
			MyAnalytics.LogClick ("CloudSaved", "Cloud");
		} else {
			MyAnalytics.LogClick ("CloudSavedFail", "Cloud");
		}

		//reload the meta data from the cloud (which will have the new cloud save version number)
		LoadSaveMetaData ();
	}

	public void LoadFromCloud () {

		// Loading replaces local progress, so it asks the player first, and only Load goes on to
		// open the cloud file and read it.
		GameController.instance.hud.yesNoPrompt.ShowPrompt (Definitions.kConfirmLoadText, LoadSaveMetaDataAndRestore, GameController.instance.lang.Translate (Definitions.kLoad), null, GameController.instance.lang.Translate (Definitions.kCancel));


	}

	private void LoadGameData () {
		//get a saved game client
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		//request a read of the binary data from the game we loaded
		savedGameClient.ReadBinaryData (CloudSavedGameMetaData, OnSavedGameDataRead);
	}

	public void OnSavedGameDataRead (SavedGameRequestStatus status, byte[] data) {
		OnSavedGameDataUIDRead (status, data);
	}

	void InitCallback () {
		if (FB.IsInitialized) {
			// Signal an app activation App Event
			FB.ActivateApp ();
		} else {
			MyAnalytics.LogFail ("failed to init fb", "Fail");
		}
	}

	/// <summary>
	/// Facebook dialogs take focus; pausing time stops the game from running while it is hidden.
	/// </summary>
	private void OnHideUnity (bool isGameShown) {
		if (!isGameShown) {
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	public void PostFacebook () {
		if (Definitions.XIAOMI) {
			ShareOthers ();
		} else {
			MyAnalytics.LogClick ("PostFB", "Click");
			GameController.instance.sound.PlayClick ();

			if (fbShareButton != null) {
				// The button is disabled until sharing finishes or the upload fails, which stops
				// double posts.
				fbShareButton.interactable = false;
			}

			// Only a captured screenshot is uploaded; without one the share uses a fixed image.
			if (GameController.instance.screenshot.ImageData != null) {
				StartCoroutine (UploadAndShareIt ());
			} else {
				PostFacebookWithoutImage ();
			}
		}
	}

	public void PostFacebookWithoutImage () {
		if (Definitions.XIAOMI) {
			ShareOthers ();
		} else {
			MyAnalytics.LogClick ("PostFBWOImage", "Click");

			GameController.instance.sound.PlayClick ();

			FB.ShareLink (new System.Uri (shareLink), "Pixel Survival Game 2",
				"Super multiplayer survival fun!", new System.Uri ("http://www.studio.example/app/images/ps2.png"), UploadCallBack);
		}
	}

	private IEnumerator UploadAndShareIt () {
		// Month, day and time to the second plus the uid, such as PSG2_0315142305_<uid>, so
		// uploads from different players or seconds get different names.
		string fileName = "PSG2_" + System.DateTime.Now.ToString ("MMddHHmmss") + "_" + GameController.instance.uid;

		const string uploadURL = "https://www.studio.example/app/screenshot.php";

		WWWForm wwwForm = new WWWForm ();
		wwwForm.AddField ("source", Application.bundleIdentifier);

		wwwForm.AddBinaryData ("image", GameController.instance.screenshot.ImageData, fileName);

		WWW upload = new WWW (uploadURL, wwwForm);

		yield return upload;


		// The upload response body is used as the image URL for the share, so the server must
		// reply with a plain URL.
		if (upload.error == null) {

			FB.ShareLink (new System.Uri (shareLink), "Pixel Survival Game 2",
				"The Sequel to the amazingly fun Pixel Survival Game!",
				new System.Uri (upload.text), UploadCallBack);

		} else {
			if (fbShareButton != null) {
				fbShareButton.interactable = true;
			}
			MyAnalytics.LogClick ("ImageUploadFail", "Click");
		}
	}

	private void UploadCallBack (IShareResult result) {
		// A share with neither an error nor a post id still counts as posted.
		if (result.Cancelled || !string.IsNullOrEmpty (result.Error)) {

			MyAnalytics.LogFail ("FB Fail", "Fail");

		} else if (!string.IsNullOrEmpty (result.PostId)) {
			MyAnalytics.LogSuccess ("FBPosted");

		} else {
			MyAnalytics.LogSuccess ("FBPosted");

		}

		if (fbShareButton != null) {
			fbShareButton.interactable = true;
		}
	}

	public void PostTwitter () {
	}


	public void PostHighScore (int score) {
		// Scores above 700 are never reported to the leaderboard.
		if (Definitions.XIAOMI || score > 700) {
			return;
		}
		if (PlayGamesPlatform.Instance.IsAuthenticated ()) {
			// Post high score to leader boards
			PlayGamesPlatform.Instance.ReportScore (score, scoreBoardId, (bool success) => {
			});
		}

	}

	public void PostAchievement (string id) {
		if (PlayGamesPlatform.Instance.IsAuthenticated ()) {			
			// An achievement is always reported as fully unlocked at 100 percent.
			PlayGamesPlatform.Instance.ReportProgress (id, 100f, null);
		}
	}

	public bool IsLoggedInGoogle () {
		if (Definitions.AMAZON || Definitions.XIAOMI) {
			return false;
		}
		return PlayGamesPlatform.Instance.IsAuthenticated ();
	}

	public void SigninGoogle () {
		if (Definitions.AMAZON || Definitions.XIAOMI) {
			return;
		}
		PlayGamesPlatform.Instance.Authenticate (GoogleAuthenticated);
	}

	private void GoogleAuthenticated (bool success) {
		if (success && GameController.newAcc) {
		}
	}

	public void GetHighScores () {
		if (Definitions.AMAZON || Definitions.XIAOMI) {
			return;
		}
		MyAnalytics.LogClick ("Scores", "Click");

		GameController.instance.sound.PlayClick ();

		// Authenticates again before showing the board, so a signed-out player gets the login
		// prompt first.
		PlayGamesPlatform.Instance.Authenticate ((bool success) => {
			if (success) {
				// Remembers that the player has signed in to Google Play at least once.
				PlayerPrefs.SetInt ("googleplay", 1);
				PlayGamesPlatform.Instance.ShowLeaderboardUI (scoreBoardId);
			}
		});

	}

	public void ShareOthers () {

		MyAnalytics.LogClick ("ShareByMsg", "Click");

		// Opens the Android share sheet with plain text through the JNI bridge; this only works on
		// Android.
		AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
		intentObject.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string> ("ACTION_SEND"));

		intentObject.Call<AndroidJavaObject> ("setType", "text/plain");
		intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_SUBJECT"), subject);
		// The translated share text comes first, followed by the store link chosen in Start.
		intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_TEXT"), GameController.instance.lang.Translate (Definitions.kShareTextText) + body);
		AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");


		currentActivity.Call ("startActivity", intentObject);
	}

}

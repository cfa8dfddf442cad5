/*
 * Downloads a promo description from a platform-specific endpoint and shows its image in two UI
 * slots. Awake appends a platform suffix to url and starts LoadPromo, which parses the
 * comma-separated reply and then starts LoadImg to fetch the image. GoPromo, called from the UI,
 * logs the click with the parsed promo id and opens the store link for the running platform. Where
 * the reply did not replace a link, the preset one is used.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Promo : MonoBehaviour
{
	[SerializeField] Image image;
	[SerializeField] Image menuImage;
	string promoimageurl;
	public string url = "https://talvoria.example/app/promo.php?a=pixelsurvival2";
	string promourl = "market://details?id=ANDROID_PACKAGE_ID";
	string iospromourl = "https://itunes.apple.com/app/IOS_APP_ID?mt=8";
	string promoid = "0";

	// Use this for initialization
	void Awake()
	{
		// The first flag that matches wins, so a build with both flags set gets only the first
		// suffix. On Android with neither flag, nothing is appended.
		if (Definitions.XIAOMI) {
			url += "xiaomi";
		} else if (Application.platform != RuntimePlatform.Android) {
			url += "ios";
		} else {
			url += Definitions.AMAZON ? "amazon" : string.Empty;
		}
      
		StartCoroutine(LoadPromo());
	}

	IEnumerator LoadPromo()
	{
		WWW hs_get = new WWW(url);
		yield return hs_get;

		if (hs_get.error != null) {
		}
		else if ((hs_get.text.Length <= 0) || (hs_get.text == string.Empty)) {
			yield return null;
		}
		else // Everything went ok! ^^
		{
			// The reply is read as id,link,imageUrl. The link replaces the Android link only if it
			// contains the first marker and the iOS link only if it contains the second, so a link
			// matching neither leaves both defaults in place.
			string[] rows = hs_get.text.Split(","[0]);
            
			promoid = rows[0];
			if (rows[1].Contains("talvoria")) {
				promourl = rows[1];
			}
			if (rows[1].Contains("itunes")) {
				iospromourl = rows[1];
			}
			promoimageurl = rows[2];
           
			StartCoroutine("LoadImg");
		}
	}

	IEnumerator LoadImg()
	{
		// The size taken from the target image's rect is only a starting size:
		// LoadImageIntoTexture changes the texture to the downloaded image's dimensions, which is
		// why the sprite rect below reads texture.width and texture.height after loading.
		var texture = new Texture2D((int)image.GetComponent<RectTransform>().rect.width, (int)image.GetComponent<RectTransform>().rect.height);
		WWW www = new WWW(promoimageurl);
		yield return www;
		if (www.error != null) {
			yield break;
		}
		www.LoadImageIntoTexture(texture);
		var sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2());
		image.sprite = sprite;
		menuImage.sprite = sprite;
	}
    
	public void GoPromo()
	{
		MyAnalytics.LogClick("GameoverPromo_" + promoid, "Click");
		GameController.instance.sound.PlayClick();
		if (Application.platform == RuntimePlatform.Android) {
			Application.OpenURL(promourl);
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Application.OpenURL(iospromourl);
		} else {
			Application.OpenURL("ms-windows-store://pdp/?ProductId=WINDOWS_STORE_PRODUCT_ID");
		}

	}
}

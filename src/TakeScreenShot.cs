/*
 * Captures the game view as a small PNG after a camera flash. ScreenIt fades the HUD flash in and
 * out. When the flash ends and render textures are supported, SaveScreenShot redirects the main
 * camera and its child cameras into a shared RenderTexture for 0.2 s. It then reads the pixels
 * back, scales them to 400 px wide, writes a PNG to persistent data and sets the game-over sprite.
 * ImageData and ImagePath return the last capture, or null before the first one.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using DG.Tweening;

public class TakeScreenShot : MonoBehaviour
{
	private byte[] imageData;
	[SerializeField] GameObject screenshotAdds;
	RenderTexture texture;
	string savedPath;
	int width;
	int height;

	void Start()
	{
		texture = new RenderTexture(Screen.width, Screen.height, 24);
		width = 400;
		// Height keeps the screen's aspect ratio. For example, 1920x1080 gives 400 × 0.5625 = 225.
		height = Mathf.RoundToInt(width * ((float)Screen.height / Screen.width));
	}

	public void RemoveScreenshotAdds()
	{}

	void ShowScreenshotAddons()
	{}

	public void ScreenIt()
	{
		ShowScreenshotAddons();
		Flash();
		GameController.instance.sound.PlaySfx(Sfx.camera);
	}

	void Flash()
	{
		// A zero-length fade sets alpha to 0 before activation, so the flash fades in instead of
		// popping.
		GameController.instance.hud.flash.DOFade(0f, 0f);
		GameController.instance.hud.flash.gameObject.SetActive(true);

		GameController.instance.hud.flash.DOFade(1f, 0.25f).OnComplete(FadeFlash);
	}

	void FadeFlash()
	{
		GameController.instance.hud.flash.DOFade(0f, 0.35f).OnComplete(FinishFlash);
	}

	void FinishFlash()
	{
		GameController.instance.hud.flash.gameObject.SetActive(false);
		if (SystemInfo.supportsRenderTextures) {
			StartCoroutine(SaveScreenShot());
		}
	}

	public string ImagePath { get { return savedPath; } }

	public byte[] ImageData { get { return imageData; } }

	IEnumerator SaveScreenShot()
	{
		yield return new WaitForEndOfFrame();
        
		Camera.main.targetTexture = texture;
		// Child cameras are redirected too, so every camera draws into the same target.
		foreach (var c in Camera.main.GetComponentsInChildren<Camera>()) {
			c.targetTexture = texture;
		}
		yield return new WaitForSeconds(0.2f);

		// The cameras go back to the screen before read-back; the render texture keeps the last
		// frame they drew.
		Camera.main.targetTexture = null;
		foreach (var c in Camera.main.GetComponentsInChildren<Camera>()) {
			c.targetTexture = null;
		}
		var screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
		RenderTexture.active = texture;
		screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		screenTexture.Apply();
		var resized = ScaleTexture(screenTexture, width, height);
		// The full-size copy is destroyed, but the resized texture is kept because the sprite
		// below uses it.
		Destroy(screenTexture);
		imageData = resized.EncodeToPNG();

		RenderTexture.active = null;
		texture.DiscardContents();

		savedPath = Path.Combine(Application.persistentDataPath, "screenshot.png");
		File.WriteAllBytes(savedPath, imageData);

		GameController.instance.hud.gameover.screenshotImage.sprite =
			Sprite.Create(resized, new Rect(0, 0, resized.width, resized.height), new Vector2(0.5f, 0.5f), 100.0f);

		RemoveScreenshotAdds();
	}

	Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
	{
		Texture2D texture = new Texture2D(targetWidth, targetHeight, source.format, true);
		Color[] rpixels = texture.GetPixels(0);

		// Each step simplifies to 1/targetWidth (or 1/targetHeight), the UV step per target pixel.
		float incX = ((1.0f / (float)source.width) * ((float)source.width / targetWidth));
		float incY = ((1.0f / (float)source.height) * ((float)source.height / targetHeight));
		for (int px = 0; px < rpixels.Length; px++) {
			// Pixels are indexed row-major, with x = px % width and y = px / width. For example,
			// width 400 and px 401 give x 1, y 1, sampled at u = 0.0025.
			rpixels [px] = source.GetPixelBilinear(incX * ((float)px % targetWidth),
				incY * Mathf.Floor(px / targetWidth));
		}
		texture.SetPixels(rpixels, 0);
		texture.Apply();
		return texture;
	}

}

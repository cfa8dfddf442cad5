/*
 * Tints every child SpriteRenderer for the times of day with DOTween, keeping the colours read in
 * Awake to return to.
 */
using UnityEngine;
using DG.Tweening;

public class BackgroundController : MonoBehaviour {

	private SpriteRenderer[] backgrounds;
    private Color[] originalColor;
    /// <summary>
    /// Multiplying a sprite by 0.25 grey leaves about a quarter of its brightness.
    /// </summary>
    private Color nightColor = new Color(0.25f, 0.25f, 0.25f);
    private Color yellowColor = new Color(1f, 0.85f, 0.63f);
    private Color purpleColor = new Color(0.875f, 0.65f, 0.96f);
    void Awake () {
		// Only renderers present at Awake are tracked; children added later are never tinted or
		// restored.
		backgrounds = GetComponentsInChildren<SpriteRenderer>();
		originalColor = new Color[backgrounds.Length];
		for (int i = 0; i < backgrounds.Length; i++) {
			originalColor[i] = backgrounds[i].color;
		}
	}

	public void Reset () {
		for (int i = 0; i < backgrounds.Length; i++) {
			// Running tweens are killed first so none keeps changing the colour after it is
			// restored.
			backgrounds[i].DOKill();
			backgrounds[i].color = originalColor[i];
		}
	}

	public void SunSet () {
		for (int i = 0; i < backgrounds.Length; i++) {
			// These 1.5-second fades do not kill earlier tweens first, unlike Reset and Day.
			backgrounds[i].DOColor(yellowColor, 1.5f);
		}
	}

	public void Dusk () {
		for (int i = 0; i < backgrounds.Length; i++) {
            backgrounds[i].DOColor(purpleColor, 1.5f);
        }
	}

	public void Night () {
		for (int i = 0; i < backgrounds.Length; i++) {
			backgrounds[i].DOColor(nightColor, 1.5f);
		}
	}

	public void Day () {
		for (int i = 0; i < backgrounds.Length; i++) {
			// Day goes back to the Awake colours in 0.5 seconds, faster than the 1.5 seconds of
			// the other tints, so a tint still running is stopped first.
			backgrounds[i].DOKill();
			backgrounds[i].DOColor(originalColor[i], 0.5f);
		}
	}
}

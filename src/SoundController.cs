/*
 * Plays sound effects and background music through InAudio, keeping the player's sound and music
 * on/off choices in PlayerPrefs under "sound" and "music", where an absent key counts as on. Start
 * applies both settings and then fades in currentMusic, which later calls change by cross-fading
 * between entries of musicGroups. Music muting is applied to every group, so switching tracks
 * keeps the player's choice, while sound effects are silenced by setting their folder's volume to
 * zero.
 */
using UnityEngine;
using System;
using SimpleJSON;

using DG.Tweening;

public class SoundController : MonoBehaviour {

	[SerializeField]
	private InAudioNode soundNode;

	public InMusicGroup[] musicGroups;

	private InMusicGroup currentMusic;

	GameObject cam;

	void Start () {
		cam = Camera.main.gameObject;

		bool sound = PlayerPrefs.GetInt ("sound", 1) == 1;
		bool music = PlayerPrefs.GetInt ("music", 1) == 1;

		// A Play...Music call made before Start only sets currentMusic, so this check lets Start
		// play that group instead of the default; in December the default is group 5, otherwise
		// group 0.
		if (currentMusic == null) {			
			if (System.DateTime.Now.Month == 12)
				currentMusic = musicGroups [5];
			else
				currentMusic = musicGroups [0];
		}

		SoundToggle (sound);
		MusicToggle (music);

		InAudio.Music.PlayWithFadeIn (currentMusic, 0.5f, InAudioLeanTween.LeanTweenType.easeInOutQuad);
	}

	public void ToggleSound (bool log = true) {

		GameController.instance.sound.PlayClick ();

		// The stored value is flipped, saved and then applied, so the saved setting and the audio
		// state change together.
		bool sound = PlayerPrefs.GetInt ("sound", 1) == 1;
		sound = !sound;

		if (log) {
			MyAnalytics.LogClick ("Turning sound " + (sound ? "ON" : "OFF"), "Click");
		}

		PlayerPrefs.SetInt ("sound", sound ? 1 : 0);
		SoundToggle (sound);
	}

	public void ToggleMusic (bool log = true) {

		GameController.instance.sound.PlayClick ();

		bool music = PlayerPrefs.GetInt ("music", 1) == 1;
		music = !music;

		if (log) {
			MyAnalytics.LogClick ("Turning music " + (music ? "ON" : "OFF"), "Click");
		}

		PlayerPrefs.SetInt ("music", music ? 1 : 0);
		MusicToggle (music);
	}

	/// <summary>
	/// Reports whether the current music group is unmuted, so it follows the music setting rather
	/// than the sound setting.
	/// </summary>
	public bool SoundOn {
		get {
			return !InAudio.Music.IsMuted (currentMusic);
		}
	}



	public void PlaySfx (Sfx sfx) {

		if (sfx != Sfx.none) {

			// Sfx values index soundNode's children directly, so the enum order must match the
			// child order; none is skipped.
			InAudio.Play (cam, soundNode._getChildren [(int)sfx]);
		}
	}

	public void PauseMusic (bool pause) {
		if (pause) {
			InAudio.Music.Stop (currentMusic);
		} else {
			InAudio.Music.Play (currentMusic);
		}
	}

	public void PlayClick () {
		PlaySfx (Sfx.click);
	}

	private void MusicToggle (bool on) {
		for (int i = 0; i < musicGroups.Length; i++) {
			InAudio.Music.Mute (musicGroups [i], !on);
		}
	}

	private void SoundToggle (bool on) {
		InAudio.SetVolumeForAudioFolder (soundNode, on ? 1 : 0);
	}

	private void PlayMusic () {
		InAudio.Music.PlayWithFadeIn (currentMusic, 0.5f, InAudioLeanTween.LeanTweenType.easeInOutQuad);
	}

	public void PauseAndResumeCurrentMusic () {
		InAudio.Music.FadeAndStop ((InMusicNode)currentMusic, 0.25f, InAudioLeanTween.LeanTweenType.easeInOutQuad);
		// Invoke finds PlayMusic by its name, so renaming that method stops the restart; the music
		// fades out over 0.25 seconds and resumes after 3 seconds.
		Invoke ("PlayMusic", 3f);
	}

	private void SwitchMusic (InMusicGroup from, InMusicGroup to, float volumn = 1f) {

		// Switching to the group that is already playing does nothing; the same group is restarted
		// only if it has stopped.
		if (from == to && InAudio.Music.IsPlaying (from))
			return;

		currentMusic = to;
		if (from != null) {
			InAudio.Music.FadeAndStop ((InMusicNode)from, volumn, 1f, InAudioLeanTween.LeanTweenType.easeInOutQuad);
		}

		InAudio.Music.PlayWithFadeIn (to, volumn, 1f, InAudioLeanTween.LeanTweenType.easeInOutQuad);
	}

	public void PlayDayMusic () {
		// When no music is set yet, the group is only recorded and not played, and Start plays it
		// later.
		if (currentMusic != null && currentMusic != musicGroups [0])
			SwitchMusic (currentMusic, musicGroups [0]);
		else if (currentMusic == null)
			currentMusic = musicGroups [0];
	}

	public void PlayNightMusic () {
		if (currentMusic != null && currentMusic != musicGroups [1])
			SwitchMusic (currentMusic, musicGroups [1]);
		else if (currentMusic == null)
			currentMusic = musicGroups [1];
	}

	public void PlayArenaMusic () {
		if (currentMusic != null && currentMusic != musicGroups [2])
			SwitchMusic (currentMusic, musicGroups [2]);
		else if (currentMusic == null)
			currentMusic = musicGroups [2];
	}

	public void PlaySpinShop () {
		if (currentMusic != null && currentMusic != musicGroups [3])
			SwitchMusic (currentMusic, musicGroups [3]);
		else if (currentMusic == null)
			currentMusic = musicGroups [3];
	}

	public void PlayBossMusic () {
		if (currentMusic != null && currentMusic != musicGroups [4])
			SwitchMusic (currentMusic, musicGroups [4]);
		else if (currentMusic == null)
			currentMusic = musicGroups [4];
	}

	public void PlayXMASMusic () {
		if (currentMusic != null && currentMusic != musicGroups [5])
			SwitchMusic (currentMusic, musicGroups [5]);
		else if (currentMusic == null)
			currentMusic = musicGroups [5];
	}

	public void PlayTownMusic () {

		// In December the Christmas track replaces the day/night choice in town.
		if (System.DateTime.Now.Month == 12) {
			PlayXMASMusic ();
			return;
		}

		if (GameController.instance.time.dayTime) {
			PlayDayMusic ();
		} else {
			PlayNightMusic ();
		}
	}

}

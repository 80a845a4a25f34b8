using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects by clip name (clips in Resources/Sounds) on one AudioSource.
/// </summary>
public class SFXManager : DGSingleton<SFXManager> {

	public AudioSource audioSource;

	private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	public override void Awake () {
		base.Awake ();
		SetVolumn (DGSingleton<GameData>.Instance.SoundFxVolumn);
	}

	public void PlayEffect(string name, float delay = 0) {
		if (delay > 0) {
			DOVirtual.DelayedCall(delay, () => PlayEffect(name, 0));
			return;
		}

		AudioClip clip;
		if (!clips.TryGetValue(name, out clip)) {
			clip = Resources.Load<AudioClip>("Sounds/" + name);
			clips[name] = clip;
		}
		if (clip != null)
			audioSource.PlayOneShot(clip);
	}

	public void PlayButtonEffect() {
		PlayEffect("BUTTON");
	}

	/// <summary>
	/// Maps a 0–100 volume to 0–1 AudioSource volume, as GameData.SoundFxVolumn stores it.
	/// </summary>
	public void SetVolumn(int value) {
		audioSource.volume = value * 0.01f;
	}
}

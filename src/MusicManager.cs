/*
 * Wraps one background-music AudioSource as a singleton and sets its volume from the saved music
 * level on Awake.
 */
using UnityEngine;

public class MusicManager : DGSingleton<MusicManager> {

	public AudioSource audioSource;
	
	public override void Awake () {
		base.Awake ();
		SetVolumn (DGSingleton<GameData>.Instance.BgmVolumn);
	}

	public void Play() {
		audioSource.Play ();
	}

	public void Stop() {
		audioSource.Stop ();
	}

	public void Pause() {
		audioSource.Pause ();
	}

	public void Resume() {
		audioSource.UnPause ();
	}

	public void SetVolumn(int value) {
		// A level of 100 gives a volume of 0.15, and 50 gives 0.075.
		audioSource.volume = value * 0.0015f;
	}
}

/*
 * Lets animation events play a named sound effect through the shared manager.
 */
using UnityEngine;

public class SFXAnimatorPlayer : MonoBehaviour {

	public void PlaySound(string filename) {
		DGSingleton<SFXManager>.Instance.PlayEffect (filename);
	}
}

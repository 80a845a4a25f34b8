/*
 * Animates a sprite sheet stacked vertically by stepping the material's texture offset through the
 * frames, looping forever.
 */
using UnityEngine;
using System.Collections;

public class OffsetLoop : MonoBehaviour {

	public Material material;
	public int frame;
	public float duration;
	private int _currentFrame;

	private void Start () {
		StartCoroutine (coAnimate ());
	}

	private IEnumerator coAnimate() {
		// Example: with a duration of 1 and 4 frames, every 0.25 s the y offset steps through
		// 0.25, 0.5, 0.75 and back to 0.
		yield return new WaitForSeconds (duration / frame);
		_currentFrame++;
		if (_currentFrame == frame)
			_currentFrame = 0;
		material.mainTextureOffset = new Vector2 (0, (float)_currentFrame / frame);
		StartCoroutine (coAnimate ());
	}
}

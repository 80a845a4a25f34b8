using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// HTTP requests through WWW in coroutines. Callbacks come on a later frame.
/// </summary>
public class DGWWW : DGSingleton<DGWWW> {

	private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

	/// <summary>
	/// Calls back with the response text, or null on an error or when timeout seconds pass first.
	/// </summary>
	public void POST(string url, WWWForm form, Action<string> callback, int timeout = 30) {
		StartCoroutine(coPost(url, form, callback, timeout));
	}

	private IEnumerator coPost(string url, WWWForm form, Action<string> callback, int timeout) {
		WWW www = new WWW(url, form);
		float limit = Time.time + timeout;
		do {
			yield return null;
		} while (!www.isDone && Time.time < limit);

		if (callback != null)
			callback(www.isDone && string.IsNullOrEmpty(www.error) ? www.text : null);
	}

	/// <summary>
	/// Downloads and caches the texture by url; the callback gets true when there is one.
	/// </summary>
	public void PreloadTexture(string url, Action<bool> callback) {
		StartCoroutine(coPreloadTexture(url, callback));
	}

	private IEnumerator coPreloadTexture(string url, Action<bool> callback) {
		if (!textures.ContainsKey(url)) {
			WWW www = new WWW(url);
			yield return www;
			if (string.IsNullOrEmpty(www.error) && www.texture != null)
				textures[url] = www.texture;
		}

		if (callback != null)
			callback(textures.ContainsKey(url));
	}

	public Texture2D GetTexture(string url) {
		Texture2D texture;
		textures.TryGetValue(url, out texture);
		return texture;
	}
}

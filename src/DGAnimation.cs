using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DGAnimation : DGSingleton<DGAnimation> {

	/// <summary>
	/// After delay, counts the text from `from` to `to` over duration, formatted with format and
	/// Define.numFormat, ending exactly at `to`.
	/// </summary>
	public void AnimateNumberUGUI(Text text, int from, int to, float duration, float delay, string format) {
		StartCoroutine(coAnimateNumber(text, from, to, duration, delay, format));
	}

	private IEnumerator coAnimateNumber(Text text, int from, int to, float duration, float delay, string format) {
		yield return new WaitForSeconds(delay);
		float start = Time.time;
		while (Time.time - start < duration && text != null) {
			text.text = ((int)Mathf.Lerp(from, to, (Time.time - start) / duration)).ToString(format, Define.numFormat);
			yield return null;
		}
		if (text != null)
			text.text = to.ToString(format, Define.numFormat);
	}
}

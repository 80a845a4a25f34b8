/*
 * Plays the shared button sound on each click, but skips it when the attached Button is disabled;
 * objects without a Button always play it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonClickSound : MonoBehaviour, IPointerClickHandler {

	private Button button;

	private void Start () {
		button = GetComponent<Button> ();
	}

	public void OnPointerClick (PointerEventData eventData) {
		if(button != null) {
			if(button.enabled) {
				DGSingleton<SFXManager>.Instance.PlayButtonEffect ();
			}
		} else {
			DGSingleton<SFXManager>.Instance.PlayButtonEffect ();
		}
	}
}

/*
 * Settings popup whose music and effects sliders (0–100) write straight into GameData, with mute
 * toggles, a supporters panel and a platform leaderboard button whose icon matches Android or iOS.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixrera;

public class SettingPopup : DGPopup {

	public Animator anim;
	public Slider slBGM;
	public Slider slSFX;
	public Text txtBGM;
	public Text txtSFX;
	public Image imgGameCenter;

	public SettingPopup() : base() { }

	private void Awake() {
		// The sliders start from the saved levels, and the percentage labels are filled to match.
		slBGM.value = DGSingleton<GameData>.Instance.BgmVolumn;
		slSFX.value = DGSingleton<GameData>.Instance.SoundFxVolumn;
		txtBGM.text = string.Format("{0}%", (int)slBGM.value);
		txtSFX.text = string.Format("{0}%", (int)slSFX.value);

		// On any other platform the button keeps the sprite set in the prefab.
		if (Application.platform == RuntimePlatform.Android)
			imgGameCenter.sprite = DGSingleton<SpritePool>.Instance.spGoogleGame;
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
			imgGameCenter.sprite = DGSingleton<SpritePool>.Instance.spAppleGame;
	}

	public override void Start() {
		base.Start();
	}

	public void OnBgmValueChanged(float value) {
		txtBGM.text = string.Format("{0}%", (int)value);
		DGSingleton<GameData>.Instance.BgmVolumn = (int)value;
	}

	public void OnClickBgmMute() {
		// Any nonzero level drops to 0 and 0 jumps to 100; the previous level is not remembered.
		if (slBGM.value == 0)
			slBGM.value = 100;
		else
			slBGM.value = 0;
	}

	public void OnSfxValueChanged(float value) {
		txtSFX.text = string.Format("{0}%", (int)value);
		DGSingleton<GameData>.Instance.SoundFxVolumn = (int)value;
	}

	public void OnClickSfxMute() {
		// Same toggle for effects: nonzero goes to 0, and 0 goes to 100.
		if (slSFX.value == 0)
			slSFX.value = 100;
		else
			slSFX.value = 0;
	}

	public void OnClickSupporters() {
		// The supporters panel is created under this popup's parent, beside it rather than inside
		// it.
		DGPopup.Create<SupporterPanel>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_SUPPORTER, this.transform.parent);
	}

	public void OnClickGameCenter() {
		DGSingleton<GameCenterManager>.Instance.ShowLeaderBoard();
	}

	public override void OnBackButtonPressed () {
		// The back button only starts the close animation; Close isn't called here.
		anim.Play("Popup-Setting Close");
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Promotes another game with the texts from ConfigManager and the textures DGWWW preloaded.
/// </summary>
public class CrossAdsPopup : DGPopup {

	public Text txtTitle;
	public Text txtBody;
	public RawImage imgIcon;
	public RawImage imgBanner;

	public CrossAdsPopup() : base() { }

	public override void Start() {
		base.Start();
		txtTitle.text = DGSingleton<ConfigManager>.Instance.CROSS_TITLE_TEXT;
		txtBody.text = DGSingleton<ConfigManager>.Instance.CROSS_BODY_TEXT;
		imgIcon.texture = DGSingleton<DGWWW>.Instance.GetTexture(DGSingleton<ConfigManager>.Instance.CROSS_ICON_URL);
		imgBanner.texture = DGSingleton<DGWWW>.Instance.GetTexture(DGSingleton<ConfigManager>.Instance.CROSS_BANNER_URL);
	}

	public void OnClickAds() {
		Application.OpenURL(DGSingleton<ConfigManager>.Instance.CROSS_CLICK_URL);
		Close();
	}
}

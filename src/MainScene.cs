/*
 * Drives the main menu: four panels side by side (shop, classic, stage, item) slid sideways by tab
 * buttons, paged leaderboards for the classic and item modes, chest and gem counters, popups, and
 * room at the bottom for a banner ad. Awake fills the counters and publishes the static Instance.
 * Start reserves banner space unless the user is ads-free, then opens the tab for the last game
 * mode and loads that mode's first leaderboard page one second later. The play buttons store the
 * chosen mode in GameData before fading to the game scene, and Start reads that mode to choose the
 * opening tab the next time this scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class MainScene : MonoBehaviour {

	public enum Tab
	{
		None,
		Shop,
		Classic,
		Stage,
		Item
	}

	private static MainScene _instance;
	public static MainScene Instance {
		get { return _instance; }
	}

	public Animator animMain;
	public RectTransform uiMain;
	public RectTransform adsPivot;
	public RectTransform adsBackground;
	public RectTransform uiPopup;

	private Tab currentTab;
	public RectTransform uiShop;
	public RectTransform uiClassic;
	public RectTransform uiStage;
	public RectTransform uiItem;

	public ScrollRect stageScroll;
	public LeaderboardScroll leaderboardClassic;
	public LeaderboardScroll leaderboardItem;

	public LeaderboardRow myClassicRank;
	public LeaderboardRow myItemRank;

	public GameObject indicatorClassicRank;
	public GameObject indicatorItemRank;

	public Text txtGemCount;
	public Text txtChestCount;
	public GameObject chestFire;

	private void Awake () {
		_instance = this;
		// The chest counter reads out of 10, and the fire effect stays visible only when 10 or
		// more chests are held.
		txtChestCount.text = string.Format("{0}/10", DGSingleton<GameData>.Instance.user.ChestCount);
		txtGemCount.text = DGSingleton<GameData>.Instance.user.GemCount.ToString("N0", Define.numFormat);
		if(DGSingleton<GameData>.Instance.user.ChestCount < 10)
			chestFire.SetActive (false);
	}

	private IEnumerator Start () {
		if (DGSingleton<GameData>.Instance.IsAdsFree == false) {
			// The banner height is in screen pixels, but on Android the resolution was reduced at
			// splash. Example: 150 px at a rate of 0.667 becomes 100 px.
			float bannerHeight = DGSingleton<AdsManager>.Instance.GetBannerHeight();
			if(Application.platform == RuntimePlatform.Android)
				bannerHeight *= DGSingleton<GameData>.Instance.screenRate;

			Vector2 offset;			
			// Converts the banner's top edge into adsPivot's local space. offset.y then becomes
			// the bottom inset of the menu and popup roots and the top edge of the ad background,
			// so content sits above the banner.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(adsPivot, new Vector2(0, bannerHeight), Camera.main, out offset);
			uiMain.offsetMin = new Vector2(0, offset.y);
			uiMain.offsetMax = new Vector2(0, 0);

			uiPopup.offsetMin = new Vector2(0, offset.y);
			uiPopup.offsetMax = new Vector2(0, 0);

			adsBackground.offsetMin = new Vector2(0, 0);
			adsBackground.offsetMax = new Vector2(0, offset.y);
			DGSingleton<AdsManager>.Instance.InitInterstitial();
			DGSingleton<AdsManager>.Instance.ShowBanner();

			if(Application.platform == RuntimePlatform.Android) {
				// On Android an owned ad-free purchase is restored here, which sets the flag and
				// takes the banner insets back out.
				if (DGSingleton<StoreManager>.Instance.SimpleRestoreIAP(Define.IAP_ADS_FREE)) {
					DGSingleton<GameData>.Instance.IsAdsFree = true;
					RemoveBannerAds();
				}
			}
		}

		LoadCrossPromotion();

		// If gameMode is none of these three, currentTab stays None and the panels keep their
		// layout from the scene.
		if (DGSingleton<GameData>.Instance.gameMode == GameMode.Classic) {
			currentTab = Tab.Classic;
			animMain.Play("Select - Classic");
			SetTabIndex(1, false);
			yield return new WaitForSeconds(1);
			LoadLeaderboardClassic(0);
		}
		else if (DGSingleton<GameData>.Instance.gameMode == GameMode.Stage) {
			currentTab = Tab.Stage;
			animMain.Play("Select - Stage");
			SetTabIndex(2, false);
		}
		else if (DGSingleton<GameData>.Instance.gameMode == GameMode.Item) {
			currentTab = Tab.Item;
			animMain.Play("Select - Item");
			SetTabIndex(3, false);
			yield return new WaitForSeconds(1);
			LoadLeaderboardItem(0);
		}
	}

	private void Update () {
		if (Input.GetKeyUp (KeyCode.Escape)) {
			// Escape goes to the topmost popup if any are open; otherwise it opens the exit
			// prompt.
			if (DGPopup.GetPopupCount() > 0)
				DGPopup.BackButtonPressed ();
			else
				DGPopup.Create<ExitPopup> (DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_EXIT, uiPopup);
		}
	}

	public void OnClickTabShop() {
		if (currentTab != Tab.Shop) {
			currentTab = Tab.Shop;
			animMain.Play("Select - Shop");
			SetTabIndex(0, true);
		}
	}

	public void OnClickTabClassic() {
		if (currentTab != Tab.Classic) {
			currentTab = Tab.Classic;
			animMain.Play("Select - Classic");
			SetTabIndex (1, true);

			// Only the first page is requested here; later pages come from the scroll handler.
			if (leaderboardClassic.GetItemsCount() == 0)
				LoadLeaderboardClassic(0);
		}
	}

	public void OnClickTabStage() {
		if (currentTab != Tab.Stage) {
			currentTab = Tab.Stage;
			animMain.Play("Select - Stage");
			SetTabIndex(2, true);
		}
	}

	public void OnClickTabItem() {
		if (currentTab != Tab.Item) {
			currentTab = Tab.Item;
			animMain.Play("Select - Item");
			SetTabIndex(3, true);

			if (leaderboardItem.GetItemsCount() == 0)
				LoadLeaderboardItem(0);
		}
	}

	public void OnClickTabGift() {
		animMain.Play("Select - Gift");
		// The gift animation plays briefly, and after 0.5 s the current tab's animation resumes;
		// the true argument makes the delay ignore Time.timeScale.
		DG.Tweening.DOVirtual.DelayedCall(0.5f, () => {
			if (currentTab == Tab.Shop)
				animMain.Play("Select - Shop");
			else if (currentTab == Tab.Classic)
				animMain.Play("Select - Classic");
			else if (currentTab == Tab.Stage)
				animMain.Play("Select - Stage");
			else if (currentTab == Tab.Item)
				animMain.Play("Select - Item");
		}, true);

		if (DGSingleton<GameData>.Instance.user.ChestCount < 10)
			DGPopup.Create<NoChestPopup> (DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_NO_CHEST, uiPopup);
		else {
			ChestPopup chestPopup = DGPopup.Create<ChestPopup> (DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_CHEST, uiPopup);
			// The callback receives the number of gems gained, and the counter counts up from the
			// old total. Example: with 120 gems now and 20 gained, it animates from 100 to 120
			// over one second.
			chestPopup.onClose = (int gemCount) => {
				txtChestCount.text = string.Format("{0}/10", DGSingleton<GameData>.Instance.user.ChestCount);
				if (DGSingleton<GameData>.Instance.user.ChestCount < 10)
					chestFire.SetActive (false);
				DGSingleton<DGAnimation>.Instance.AnimateNumberUGUI(txtGemCount, DGSingleton<GameData>.Instance.user.GemCount - gemCount, DGSingleton<GameData>.Instance.user.GemCount, 1.0f, 0f, "N0");
			};
		}
	}

	/// <summary>
	/// Each panel's x is (slot − index) × panel width. Example: with a width of 720 and index 2,
	/// shop is at −1440, classic at −720, stage at 0 and item at 720. The animated form tweens
	/// there over 0.3 s; the other form snaps there.
	/// </summary>
	private void SetTabIndex(int index, bool animate) {
		float panelWidth = uiMain.rect.width;
		if (animate) {
			float duration = 0.3f;
			uiShop.DOAnchorPosX (panelWidth * 0 - panelWidth * index, duration);
			uiClassic.DOAnchorPosX (panelWidth * 1 - panelWidth * index, duration);
			uiStage.DOAnchorPosX (panelWidth * 2 - panelWidth * index, duration);
			uiItem.DOAnchorPosX (panelWidth * 3 - panelWidth * index, duration);
		} else {
			uiShop.anchoredPosition = new Vector2 (panelWidth * 0 - panelWidth * index, 0);
			uiClassic.anchoredPosition = new Vector2 (panelWidth * 1 - panelWidth * index, 0);
			uiStage.anchoredPosition = new Vector2 (panelWidth * 2 - panelWidth * index, 0);
			uiItem.anchoredPosition = new Vector2 (panelWidth * 3 - panelWidth * index, 0);
		}
	}

	/// <summary>
	/// isLoading is set before the request so scrolling can't start a second one. The callback
	/// clears it and hides the spinner even on failure; only success appends rows, updates the
	/// player's own row and stores the total.
	/// </summary>
	private void LoadLeaderboardClassic(int rangeFrom) {
		leaderboardClassic.isLoading = true;
		// rangeFrom is the offset of the first entry to fetch, so 0 is the first page.
		DGSingleton<DGAnalytics>.Instance.GetLeaderboard (GameMode.Classic, rangeFrom, (bool isOk, List<RankModel> ranks, RankModel myRank, int leaderboardMax) => {
			indicatorClassicRank.SetActive(false);
			leaderboardClassic.isLoading = false;
			if (isOk) {
				leaderboardClassic.AddItemRange(ranks);
				myClassicRank.SetData(myRank);
				leaderboardClassic.leaderboardMax = leaderboardMax;
			}
		});
	}

	private void LoadLeaderboardItem(int rangeFrom) {
		leaderboardItem.isLoading = true;
		DGSingleton<DGAnalytics>.Instance.GetLeaderboard (GameMode.Item, rangeFrom, (bool isOk, List<RankModel> ranks, RankModel myRank, int leaderboardMax) => {
			indicatorItemRank.SetActive(false);
			leaderboardItem.isLoading = false;
			if (isOk) {
				leaderboardItem.AddItemRange(ranks);
				myItemRank.SetData(myRank);
				leaderboardItem.leaderboardMax = leaderboardMax;
			}
		});
	}

	/// <summary>
	/// Fetches the next page only when nothing is loading, at least one page is present, fewer rows
	/// than the total are held, and the scroll position has reached the bottom (y ≤ 0). The next
	/// offset is the current row count, so with 50 rows loaded it requests from 50.
	/// </summary>
	public void OnScrollLeaderboardClassic(Vector2 pos) {
		if (leaderboardClassic.isLoading == false && 
			leaderboardClassic.GetItemsCount() > 0 &&
			leaderboardClassic.GetItemsCount() < leaderboardClassic.leaderboardMax &&
			pos.y <= 0) {
			LoadLeaderboardClassic(leaderboardClassic.GetItemsCount());
		}
	}

	/// <summary>
	/// Same paging rule as the classic leaderboard, applied to the item leaderboard.
	/// </summary>
	public void OnScrollLeaderboardItem(Vector2 pos) {
		if (leaderboardItem.isLoading == false && 
		    leaderboardItem.GetItemsCount() > 0 &&
		    leaderboardItem.GetItemsCount() < leaderboardItem.leaderboardMax &&
		    pos.y <= 0) {
			LoadLeaderboardItem(leaderboardItem.GetItemsCount());
		}
	}

	public void OnClickPlayClassic () {
		DGSingleton<GameData>.Instance.gameMode = GameMode.Classic;
		DGSingleton<Indicator>.Instance.FadeScene (Define.SCENE_GAME);
	}

	public void OnClickPlayStage () {
		DGSingleton<GameData>.Instance.gameMode = GameMode.Stage;
		// Stage mode always starts at the user's saved stage.
		DGSingleton<GameData>.Instance.stage = DGSingleton<GameData>.Instance.user.Stage;
		DGSingleton<Indicator>.Instance.FadeScene (Define.SCENE_GAME);
	}

	public void OnClickPlayItem () {
		DGSingleton<GameData>.Instance.gameMode = GameMode.Item;
		DGSingleton<Indicator>.Instance.FadeScene(Define.SCENE_GAME);
	}

	public void OnClickSetting () {
		DGPopup.Create<SettingPopup> (DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_SETTING, uiPopup);
	}

	/// <summary>
	/// Until the remote settings load, this retries every second. After that it stops quietly if
	/// cross promotion is off, there is no network, or any of the three URLs is empty.
	/// </summary>
	public void LoadCrossPromotion() {
		if (DGSingleton<ConfigManager>.Instance.isSettingLoaded == false) {
			DG.Tweening.DOVirtual.DelayedCall(1.0f, () => { LoadCrossPromotion(); } );
			return;
		}
		if (!DGSingleton<ConfigManager>.Instance.IS_CROSS_ON)
			return;
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return;
		if (string.IsNullOrEmpty (DGSingleton<ConfigManager>.Instance.CROSS_ICON_URL))
			return;
		if (string.IsNullOrEmpty (DGSingleton<ConfigManager>.Instance.CROSS_BANNER_URL))
			return;
		if (string.IsNullOrEmpty (DGSingleton<ConfigManager>.Instance.CROSS_CLICK_URL))
			return;

		// Shown the first time in a session, and afterwards with a 30% chance (Random.Range(0,
		// 100) yields 0–99). The icon and then the banner are preloaded in turn before the popup
		// opens.
		if (DGSingleton<GameData>.Instance.isShownCross == false || Random.Range (0, 100) < 30) {
			DGSingleton<DGWWW>.Instance.PreloadTexture (DGSingleton<ConfigManager>.Instance.CROSS_ICON_URL, (bool isIconOk) => {
				if (isIconOk) {
					DGSingleton<DGWWW>.Instance.PreloadTexture (DGSingleton<ConfigManager>.Instance.CROSS_BANNER_URL, (bool isBannerOk) => {
						// The player may have left this scene while the textures downloaded, or the
						// banner may have failed. In either case no popup is created.
						if (isBannerOk && MainScene.Instance != null) {
							DGPopup.Create<CrossAdsPopup> (DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_CROSS_ADS, uiPopup);
							DGSingleton<GameData>.Instance.isShownCross = true;
						}
					});
				}
			});
		}
	}

	/// <summary>
	/// Clears every inset so the menu, popups and ad background go back to full screen.
	/// </summary>
	public void RemoveBannerAds() {
		uiMain.offsetMin = new Vector2(0, 0);
		uiMain.offsetMax = new Vector2(0, 0);
		
		uiPopup.offsetMin = new Vector2(0, 0);
		uiPopup.offsetMax = new Vector2(0, 0);
		
		adsBackground.offsetMin = new Vector2(0, 0);
		adsBackground.offsetMax = new Vector2(0, 0);
	}
}

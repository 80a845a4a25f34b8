// Stand-in for the Unity scenes and prefabs: builds Splash, Main and Game in code, each field set
// as the scene file would set it, with blank placeholders for art.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Ixrera;

public static class Scenes
{
	static GameObject prefabs;

	/// <summary>Registers the three scene builders with the engine stand-in.</summary>
	public static void Register()
	{
		prefabs = null;
		Host.Scenes[Define.SCENE_SPLASH] = BuildSplash;
		Host.Scenes[Define.SCENE_MAIN] = BuildMain;
		Host.Scenes[Define.SCENE_GAME] = BuildGame;
	}

	/// <summary>A root is built inactive and activated once its fields are set, so Awake finds them.</summary>
	static GameObject New(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent == null)
			go.SetActive(false);
		else
			go.transform.SetParent(parent);
		if (!active)
			go.SetActive(false);
		return go;
	}

	static T Add<T>(Transform parent, string name, bool active = true) where T : Component
	{
		GameObject go = New(name, parent, active);
		return typeof(T) == typeof(RectTransform) ? (T)(Component)go.transform : go.AddComponent<T>();
	}

	static T Root<T>(string name) where T : Component
	{
		return New(name).AddComponent<T>();
	}

	static Text Label(Transform parent, string name, string text = "", bool active = true)
	{
		Text label = Add<Text>(parent, name, active);
		label.text = text;
		return label;
	}

	static Button Wire(Transform parent, UnityAction action)
	{
		Button button = Add<Button>(parent, "Button - " + action.Method.Name);
		button.gameObject.AddComponent<ButtonClickSound>();
		button.onClick.AddListener(action);
		return button;
	}

	static RectTransform Rect(Transform parent, string name, float width = 720, float height = 1280)
	{
		RectTransform rect = Add<RectTransform>(parent, name);
		rect.sizeDelta = new Vector2(width, height);
		return rect;
	}

	static List<T> Assets<T>(string name, int count) where T : UnityEngine.Object, new()
	{
		return Enumerable.Range(0, count).Select(i => new T { name = name + i }).ToList();
	}

	static void Activate(params Component[] roots)
	{
		foreach (Component root in roots)
			root.gameObject.SetActive(true);
	}

	static GameObject Prefab(string name)
	{
		return New(name, prefabs.transform);
	}

	static T Popup<T>(string name) where T : DGPopup
	{
		T popup = Prefab(name).AddComponent<T>();
		Wire(popup.transform, popup.Close);
		return popup;
	}

	static void BuildSplash()
	{
		GameData gameData = Root<GameData>("GameData");
		ConfigManager config = Root<ConfigManager>("ConfigManager");
		MusicManager music = Root<MusicManager>("MusicManager");
		music.audioSource = music.gameObject.AddComponent<AudioSource>();
		music.audioSource.clip = new AudioClip { name = "BGM" };
		music.audioSource.loop = true;
		SFXManager sfx = Root<SFXManager>("SFXManager");
		sfx.audioSource = sfx.gameObject.AddComponent<AudioSource>();
		sfx.audioSource.playOnAwake = false;

		Indicator indicator = Root<Indicator>("Indicator");
		indicator.canvas = indicator.gameObject.AddComponent<Canvas>();
		indicator.indicator = New("indicator", indicator.transform, false);
		indicator.imgBlack = Add<Image>(indicator.indicator.transform, "imgBlack");
		indicator.cgFade = Add<CanvasGroup>(indicator.transform, "cgFade", false);

		PrefabPool pool = Root<PrefabPool>("PrefabPool");
		BuildPrefabs(pool);
		SpritePool sprites = Root<SpritePool>("SpritePool");
		sprites.spBackgrounds = Assets<Sprite>("background", 4);
		sprites.spBlocks = Assets<Sprite>("block", 5);
		sprites.spBlockRockets = Assets<Sprite>("blockRocket", 5);
		sprites.spBlockBombs = Assets<Sprite>("blockBomb", 5);
		sprites.spBlockColorBombs = Assets<Sprite>("blockColorBomb", 5);
		sprites.matBlockDestroys = Assets<Material>("blockDestroy", 5);
		sprites.spLevel = Assets<Sprite>("level", 5);
		sprites.spChestItems = Assets<Sprite>("chestItem", 3);
		sprites.spLevelLock = new Sprite { name = "levelLock" };
		sprites.spAppleGame = new Sprite { name = "appleGame" };
		sprites.spGoogleGame = new Sprite { name = "googleGame" };

		SplashScene splash = Root<SplashScene>("SplashScene");
		splash.audioIxrera = splash.gameObject.AddComponent<AudioSource>();

		Activate(gameData, config, music, sfx, indicator, pool, sprites, Root<DGAnalytics>("DGAnalytics"), Root<GameCenterManager>("GameCenterManager"),
			Root<NotificationManager>("NotificationManager"), Root<StoreManager>("StoreManager"), Root<DGWWW>("DGWWW"), Root<DGAnimation>("DGAnimation"),
			Root<DGNative>("DGNative"), Root<AdsManager>("AdsManager"), splash);
	}

	static void BuildPrefabs(PrefabPool pool)
	{
		prefabs = New("Prefabs");
		UnityEngine.Object.DontDestroyOnLoad(prefabs);

		Block block = Prefab("Block").AddComponent<Block>();
		block.anim = block.gameObject.AddComponent<Animator>();
		block.imgBlock = Add<Image>(block.transform, "imgBlock");
		block.txtScore = Label(block.transform, "txtScore", "", false);
		block.particleDestroy = Add<ParticleSystem>(block.transform, "particleDestroy", false);
		block.particleDestroy.gameObject.AddComponent<ParticleSystemRenderer>();
		pool.PREFAB_BLOCK = block.gameObject;

		pool.PREFAB_LAST_LEVEL = Prefab("LastLevel");
		pool.PREFAB_ITEM_BOMB = Prefab("ItemBomb");
		pool.PREFAB_ITEM_ROCKET_H = Prefab("ItemRocketH");
		pool.PREFAB_ITEM_ROCKET_V = Prefab("ItemRocketV");
		pool.PREFAB_ITEM_RAINBOW_BOMB = Prefab("ItemRainbowBomb");
		pool.PREFAB_TRAIL_BEAM = Prefab("TrailBeam");
		pool.PREFAB_LASER_HIT = Prefab("LaserHit");
		pool.PREFAB_LASER_HIT_ITEM = Prefab("LaserHitItem");
		pool.PREFAB_EFFECT_ROCKET_H = Prefab("EffectRocketH");
		pool.PREFAB_EFFECT_ROCKET_V = Prefab("EffectRocketV");
		pool.PREFAB_EFFECT_ROCKET_C = Prefab("EffectRocketC");
		pool.PREFAB_EFFECT_BOMB = Prefab("EffectBomb");
		pool.PREFAB_EFFECT_SUPER_BOMB = Prefab("EffectSuperBomb");
		pool.PREFAB_EFFECT_CROSS_BOMB = Prefab("EffectCrossBomb");
		pool.PREFAB_EFFECT_RAINBOW_BOMB = Prefab("EffectRainbowBomb");
		pool.PREFAB_EFFECT_BRUSH = Prefab("EffectBrush");
		pool.PREFAB_ITEM_COLOR_BOMB = Enumerable.Range(0, 5).Select(i => Prefab("ItemColorBomb" + i)).ToList();
		pool.PREFAB_EFFECT_COLOR_BOMB = Enumerable.Range(0, 5).Select(i => Prefab("EffectColorBomb" + i)).ToList();
		pool.PREFAB_EFFECT_COLOR_BOMB.ForEach(effect => effect.AddComponent<Animator>());

		SettingPopup setting = Popup<SettingPopup>("SettingPopup");
		setting.anim = setting.gameObject.AddComponent<Animator>();
		setting.anim.events["Popup-Setting Close"] = new AnimationEvent { functionName = "Close", time = 0.25f };
		setting.slBGM = Add<Slider>(setting.transform, "slBGM");
		setting.slSFX = Add<Slider>(setting.transform, "slSFX");
		setting.slBGM.maxValue = setting.slSFX.maxValue = 100;
		setting.slBGM.onValueChanged.AddListener(setting.OnBgmValueChanged);
		setting.slSFX.onValueChanged.AddListener(setting.OnSfxValueChanged);
		setting.txtBGM = Label(setting.transform, "txtBGM");
		setting.txtSFX = Label(setting.transform, "txtSFX");
		setting.imgGameCenter = Add<Image>(setting.transform, "imgGameCenter");
		Wire(setting.transform, setting.OnClickBgmMute);
		Wire(setting.transform, setting.OnClickSfxMute);
		Wire(setting.transform, setting.OnClickSupporters);
		Wire(setting.transform, setting.OnClickGameCenter);
		Wire(setting.transform, setting.OnBackButtonPressed);
		pool.PREFAB_POPUP_SETTING = setting.gameObject;

		ChestPopup chest = Popup<ChestPopup>("ChestPopup");
		chest.txtGem = Label(chest.transform, "txtGem");
		pool.PREFAB_POPUP_CHEST = chest.gameObject;

		ExitPopup exit = Popup<ExitPopup>("ExitPopup");
		Wire(exit.transform, exit.OnClickQuit);
		pool.PREFAB_POPUP_EXIT = exit.gameObject;

		ReviewPopup review = Popup<ReviewPopup>("ReviewPopup");
		Wire(review.transform, review.OnClickReview);
		pool.PREFAB_POPUP_REVIEW = review.gameObject;

		CrossAdsPopup cross = Popup<CrossAdsPopup>("CrossAdsPopup");
		cross.txtTitle = Label(cross.transform, "txtTitle");
		cross.txtBody = Label(cross.transform, "txtBody");
		cross.imgIcon = Add<RawImage>(cross.transform, "imgIcon");
		cross.imgBanner = Add<RawImage>(cross.transform, "imgBanner");
		Wire(cross.transform, cross.OnClickAds);
		pool.PREFAB_POPUP_CROSS_ADS = cross.gameObject;

		pool.PREFAB_BRUSH_PICKER = Popup<BrushPickerPopup>("BrushPickerPopup").gameObject;
		pool.PREFAB_POPUP_NO_CHEST = Popup<NoChestPopup>("NoChestPopup").gameObject;
		pool.PREFAB_POPUP_SUPPORTER = Popup<SupporterPanel>("SupporterPanel").gameObject;
		pool.PREFAB_POPUP_CLEAR = Popup<ClearPopup>("ClearPopup").gameObject;
		pool.PREFAB_POPUP_FAIL = Popup<FailPopup>("FailPopup").gameObject;
		pool.PREFAB_POPUP_BUNDLE_SHOP = Popup<BundleShop>("BundleShop").gameObject;
		pool.PREFAB_POPUP_ADS_FREE_SHOP = Popup<AdsPromoPopup>("AdsPromoPopup").gameObject;
	}

	static LeaderboardRow Row(Transform parent, string name, bool active = true)
	{
		LeaderboardRow row = Add<LeaderboardRow>(parent, name, active);
		row.txtRank = Label(row.transform, "txtRank");
		row.txtName = Label(row.transform, "txtName");
		row.txtScore = Label(row.transform, "txtScore");
		return row;
	}

	static LeaderboardScroll Leaderboard(Transform parent, string name, LeaderboardRow rowPrefab, UnityAction<Vector2> onScroll)
	{
		ScrollRect scroll = Add<ScrollRect>(parent, name);
		scroll.content = Rect(scroll.transform, "Content");
		scroll.onValueChanged.AddListener(onScroll);
		LeaderboardScroll leaderboard = scroll.gameObject.AddComponent<LeaderboardScroll>();
		leaderboard._Params = new MyParams { itemPrefab = rowPrefab.gameObject };
		return leaderboard;
	}

	static void BuildMain()
	{
		MainScene main = Root<MainScene>("MainScene");
		Transform t = main.transform;
		main.animMain = main.gameObject.AddComponent<Animator>();
		main.gameObject.AddComponent<SFXAnimatorPlayer>();
		main.animMain.events["Select - Gift"] = new AnimationEvent { functionName = "PlaySound", stringParameter = "CHEST" };
		main.adsPivot = Rect(t, "adsPivot", 0, 0);
		main.adsBackground = Rect(t, "adsBackground", 720, 0);
		main.uiMain = Rect(t, "uiMain");
		main.uiPopup = Rect(t, "uiPopup");
		main.uiShop = Rect(main.uiMain, "uiShop");
		main.uiClassic = Rect(main.uiMain, "uiClassic");
		main.uiStage = Rect(main.uiMain, "uiStage");
		main.uiItem = Rect(main.uiMain, "uiItem");
		main.uiClassic.anchoredPosition = new Vector2(720, 0);
		main.uiStage.anchoredPosition = new Vector2(1440, 0);
		main.uiItem.anchoredPosition = new Vector2(2160, 0);

		main.stageScroll = Add<ScrollRect>(main.uiStage, "stageScroll");
		main.stageScroll.content = Rect(main.stageScroll.transform, "Content");
		for (int level = 1; level <= Define.STAGE_MAX; level++)
		{
			LevelButton button = Add<LevelButton>(main.stageScroll.content, "Level " + level);
			button.level = level;
			button.gameObject.AddComponent<Image>();
			Label(button.transform, "Text - Level", level.ToString());
		}

		LeaderboardRow rowPrefab = Row(t, "LeaderboardRow", false);
		main.leaderboardClassic = Leaderboard(main.uiClassic, "leaderboardClassic", rowPrefab, main.OnScrollLeaderboardClassic);
		main.leaderboardItem = Leaderboard(main.uiItem, "leaderboardItem", rowPrefab, main.OnScrollLeaderboardItem);
		main.myClassicRank = Row(main.uiClassic, "myClassicRank");
		main.myItemRank = Row(main.uiItem, "myItemRank");
		main.indicatorClassicRank = New("indicatorClassicRank", main.uiClassic);
		main.indicatorItemRank = New("indicatorItemRank", main.uiItem);
		main.txtGemCount = Label(t, "txtGemCount", "0");
		main.txtChestCount = Label(t, "txtChestCount");
		main.chestFire = New("chestFire", t);
		OffsetLoop fire = main.chestFire.AddComponent<OffsetLoop>();
		fire.material = new Material { name = "chestFire" };
		fire.frame = 4;
		fire.duration = 0.4f;

		foreach (UnityAction action in new UnityAction[] { main.OnClickTabShop, main.OnClickTabClassic, main.OnClickTabStage, main.OnClickTabItem,
			main.OnClickTabGift, main.OnClickPlayClassic, main.OnClickPlayStage, main.OnClickPlayItem, main.OnClickSetting })
			Wire(t, action);
		Activate(main);
	}

	static GameObject Counter(Transform parent, string name, out Text count)
	{
		GameObject counter = New(name, parent);
		count = Label(counter.transform, "txt" + name.Substring(3));
		return counter;
	}

	static void BuildGame()
	{
		GameManager game = Root<GameManager>("GameManager");
		Transform t = game.transform;
		game.adsPivot = Rect(t, "adsPivot", 0, 0);
		game.adsBackground = Rect(t, "adsBackground", 720, 0);
		game.uiParent = Rect(t, "uiParent");
		game.uiPopup = Rect(t, "uiPopup");
		Transform ui = game.uiParent;
		game.imgBackground = Add<Image>(Rect(ui, "background"), "imgBackground");
		game.board = Rect(ui, "board", 700, 700);
		game.txtLevel = Label(ui, "txtLevel");
		game.txtTarget = Label(ui, "txtTarget");
		game.objScore = New("objScore", ui);
		game.txtScore = Label(game.objScore.transform, "txtScore");
		game.txtBonus = Label(ui, "txtBonus", "", false);
		game.txtRemain = Label(ui, "txtRemain", "", false);
		game.objReplay = Wire(ui, game.OnClickReplay).gameObject;
		game.objReplay.SetActive(false);

		game.objRocketHCount = Counter(ui, "objRocketHCount", out game.txtRocketHCount);
		game.objRocketVCount = Counter(ui, "objRocketVCount", out game.txtRocketVCount);
		game.objColorBombCount = Counter(ui, "objColorBombCount", out game.txtColorBombCount);
		game.objBrushCount = Counter(ui, "objBrushCount", out game.txtBrushCount);
		game.objRocketHSelect = New("objRocketHSelect", ui, false);
		game.objRocketVSelect = New("objRocketVSelect", ui, false);
		game.objColorBombSelect = New("objColorBombSelect", ui, false);
		game.objBrushSelect = New("objBrushSelect", ui, false);

		foreach (UnityAction action in new UnityAction[] { game.OnClickHome, game.OnClickSetting, game.OnClickItemRocketH, game.OnClickItemRocketV,
			game.OnClickItemColorBomb, game.OnClickItemBrush })
			Wire(ui, action);
		Activate(game);
	}
}

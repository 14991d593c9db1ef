using System;
using UnityEngine;

/// <summary>
/// The build's scenes and prefabs, as the missing scene files would hold them: the game's objects with
/// the inspector values its code reads. No art: what the code does not read is left out, and null
/// references get blank placeholders from the engine stand-in.
/// Scene map: 0 splash, 1 main menu, 2 garage, 3-6 levels 0-3, 7 tank garage, 8 tank level.
/// </summary>
public static partial class SceneTable
{
	public static void Register()
	{
		Host.Scenes.Clear();
		Scene("Preloader", Splash);
		Scene("MainMenu", MainMenu);
		Scene("Garage", Garage);
		for (int level = 0; level < 4; level++)
		{
			int n = level;
			Scene("Level" + (n + 1), () => Level(n));
		}
		Scene("TankGarage", TankGarage);
		Scene("TankLevel", TankLevel);
		Prefabs();
	}

	static void Scene(string name, System.Action build)
	{
		int index = Host.Scenes.Count;
		Host.Scenes.Add(new Host.Scene(name, () => { build(); PlatformObjects(index); }));
	}

	// ------------------------------------------------------------ building blocks

	public static GameObject Obj(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		return go;
	}

	public static GameObject Obj(string name, GameObject parent, Vector3 localPosition)
	{
		GameObject go = Obj(name, parent);
		go.transform.localPosition = localPosition;
		return go;
	}

	public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
	{
		T c = go.AddComponent<T>();
		if (set != null) set(c);
		return c;
	}

	public static UILabel Label(GameObject parent, string name, string text = "")
	{
		UILabel l = Obj(name, parent).AddComponent<UILabel>();
		l.text = text;
		return l;
	}

	public static UISprite Sprite(GameObject parent, string name, string spriteName = "")
	{
		UISprite s = Obj(name, parent).AddComponent<UISprite>();
		s.spriteName = spriteName;
		return s;
	}

	/// <summary>The 30 car prefabs: 25-28 are the shady dealer's (levels 0-3, as GameGUI's shady-car sprite names them), 29 the news van; the others have plain names.</summary>
	public static readonly string[] CarNames = MakeCarNames();
	public static readonly string[] TankNames = { "tank_00", "tank_01", "tank_02", "tank_03", "tank_04" };

	static string[] MakeCarNames()
	{
		string[] names = new string[30];
		for (int i = 0; i < 25; i++) names[i] = "vehicle_" + i.ToString("00");
		names[25] = "vehicle_tank";
		names[26] = "vehicle_jeep";
		names[27] = "vehicle_muscle_pimp";
		names[28] = "vehicle_snow_plow";
		names[29] = "vehicle_news_van";
		return names;
	}

	/// <summary>
	/// The player profile, with the inspector's car, tank, colour and camo lists. It lives in scene 0 under the
	/// page object that keeps itself across loads (the profile's in-memory state, such as the previous room to
	/// rejoin, outlives scenes), so later scenes find it there and hold no second copy.
	/// </summary>
	public static PlayerManager Profile(GameObject parent)
	{
		return Add<PlayerManager>(Obj("PlayerManager", parent), p =>
		{
			p.carPrefabNames = (string[])CarNames.Clone();
			p.tankPrefabNames = (string[])TankNames.Clone();
			p.allColors = new[] { Color.red, Color.blue, Color.green, Color.yellow, Color.white, Color.black, Color.gray, Color.magenta };
			p.allCamo = new Texture[4];
			for (int i = 0; i < p.allCamo.Length; i++) p.allCamo[i] = new Texture2D { name = "camo_" + i };
		});
	}

	/// <summary>Gaps per level (levels 0-3), the LevelManager's inspector list.</summary>
	public static readonly int[] GapsPerLevel = { 10, 10, 10, 10 };

	/// <summary>LevelManager with its inspector list of gaps per level; like the profile it saves with, it lives in scene 0 and is kept across loads.</summary>
	public static LevelManager Levels(GameObject parent)
	{
		return Add<LevelManager>(Obj("LevelManager", parent), l => l.totalGapsPerLevel = (int[])GapsPerLevel.Clone());
	}

	/// <summary>GUIUtils with its popup: title, text, and the OK / Yes / No buttons (each a label in a button object).</summary>
	public static GUIUtils Popups(GameObject ui)
	{
		GameObject go = Obj("GUIUtils", ui);
		GameObject root = Obj("Popup", go);
		root.SetActive(false);
		return Add<GUIUtils>(go, u =>
		{
			u.popupRoot = root;
			u.titleLabel = Label(root, "PopupTitle");
			u.textLabel = Label(root, "PopupText");
			u.buttonLabel = Label(Obj("OKButton", root), "OKLabel");
			u.okButton = u.buttonLabel.transform.parent.gameObject;
			u.buttonLabelYes = Label(Obj("YesButton", root), "YesLabel");
			u.buttonLabelNo = Label(Obj("NoButton", root), "NoLabel");
			u.steamImage = Obj("SteamImage", root);
		});
	}

	/// <summary>The coin shop window (hidden by ShopGUI.Awake): its cash, the ad text, the cash/booster/bundle panels and tabs.</summary>
	public static ShopGUI ShopWindow(GameObject ui)
	{
		GameObject shopGo = Obj("ShopGUI", ui);
		GameObject window = Obj("ShopWindow", shopGo);
		return Add<ShopGUI>(shopGo, s =>
		{
			s.mainPanel = Add<UIPanel>(window);
			s.cashText = Label(window, "ShopCash");
			s.adTextGO = Label(window, "ShopAdText", "SHOP_REMOVEADS").gameObject;
			s.cashPanel = Add<UIPanel>(Obj("CashPanel", window));
			s.boosterPanel = Add<UIPanel>(Obj("BoosterPanel", window));
			s.bundlesPanel = Add<UIPanel>(Obj("BundlesPanel", window));
			s.boosterGO = Obj("BoosterTab", window);
			s.bundlesGO = Obj("BundlesTab", window);
		});
	}

	/// <summary>A fader: a hidden panel whose TweenAlpha fades it in once activated, then sends method to receiver (the scene's tween callback).</summary>
	public static UIPanel Fader(GameObject parent, string name, GameObject receiver, string method)
	{
		GameObject go = Obj(name, parent);
		UIPanel panel = Add<UIPanel>(go, p => p.alpha = 0f);
		Add<TweenAlpha>(go, t => { t.from = 0f; t.to = 1f; t.duration = 0.5f; t.eventReceiver = receiver; t.callWhenFinished = method; });
		go.SetActive(false);
		return panel;
	}

	/// <summary>A plain solid box (ground, ramp, wall): a BoxCollider of that size.</summary>
	public static GameObject Box(string name, GameObject parent, Vector3 position, Vector3 size, bool trigger = false)
	{
		GameObject go = Obj(name, parent, position);
		Add<BoxCollider>(go, b => { b.size = size; b.isTrigger = trigger; });
		return go;
	}
}

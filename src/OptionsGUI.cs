/*
 * Runs the options dialog. It fills the language list at Awake, opens the panel with values from
 * PlayerManager, copies checkbox and name edits back each frame while the panel is active, and
 * saves and syncs the name on close. A language change switches the localization, closes the panel
 * and reloads the scene; a server change overrides the cloud region and drops any Photon
 * connection. Static helpers load and apply a dynamic font for the listed non-Latin languages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OptionsGUI : MonoBehaviour {
	public static OptionsGUI SP = null;
	
	public GameObject optionsPanel;
	public GameObject languageSelector;
	public GameObject serverSelector;
	private bool firstUpdate = false;
	
	public GameObject startButton;

	public UICheckbox sfxCheckbox;
	public UICheckbox musicCheckbox;
	
	public UIInput playerNameInput;
	
	public UIButtonKeys bla;
	
	public UIPopupList languageList;
	public UIPopupList serverList;
	
	public GameObject standaloneConfig;
	public UILabel configLabel;
	
	public bool optionsOpen = false;
	
	public GameObject restoreIAPbutton;
	
	void Awake() {
		SP = this;
		// Replaces the popup items with display names, so it must run before the list is shown.
		SetLanguages();
		
		if (GameUtils.IsStandalone()) {
			standaloneConfig.SetActive(true);
			
			if (Application.platform == RuntimePlatform.OSXPlayer) {
				configLabel.text = Language.Get("MAINMENU_OPTION_CONFIGDIALOG_MAC", "MainMenu");
			}
			else if (Application.platform == RuntimePlatform.LinuxPlayer) {
				configLabel.text = Language.Get("MAINMENU_OPTION_CONFIGDIALOG_LINUX", "MainMenu");
			}
			else {
				configLabel.text = Language.Get("MAINMENU_OPTION_CONFIGDIALOG_WINDOWS", "MainMenu");
			}
		}
		else {
			configLabel.text = string.Empty;	
		}
	}
	
	public void OpenOptionsPopUp() {
		if (GameUtils.HasJoystick()) {
			UICamera.selectedObject = startButton;
		}
		
		UICamera.Notify(startButton, "OnHover", true);
		optionsOpen = true;
		
		// The change handlers treat an empty selection by putting back the current language and
		// region.
		serverList.selection = string.Empty;
		languageList.selection = string.Empty;
		
		// An invalid stored name is replaced by the default before it is shown in the input.
		if (!GameManager.ValidName(PlayerManager.SP.playerName)) {
			PlayerManager.SP.playerName = PlayerManager.SP.GetDefaultName();
		}
		
		playerNameInput.text = PlayerManager.SP.playerName;
		
		optionsPanel.SetActive(true);
		languageSelector.SetActive(true);
		serverSelector.SetActive(true);
		sfxCheckbox.isChecked = PlayerManager.SP.enableSFX;
		musicCheckbox.isChecked = PlayerManager.SP.enableMusic;
		
		bool showRestoreIAPbutton = (Application.platform == RuntimePlatform.OSXPlayer);
		
		if (PlayerPrefs.GetString("bID" + 0, "-1") != "-1" || PlayerPrefs.GetString("bID" + 0, "-1") != "-1") {
			showRestoreIAPbutton = false;
		}
		
		showRestoreIAPbutton = false;
		
		restoreIAPbutton.SetActive(showRestoreIAPbutton);
	}
	
	public void OnPress_CloseOptions() {
		optionsOpen = false;
		optionsPanel.gameObject.SetActive(false);
		languageSelector.gameObject.SetActive(false);
		serverSelector.gameObject.SetActive(false);
		
		// Assigns only when different, so Photon is updated only when the name changed.
		if (PhotonNetwork.playerName != PlayerManager.SP.playerName) {
			PhotonNetwork.playerName = PlayerManager.SP.playerName;
		}
		
		// Scene index 1 gets the main-menu handling; any other scene returns joystick focus to the
		// resume button.
		if (Application.loadedLevel == 1) {
			MainMenu.SP.popUpState = PopUpState.None;
			
			if (GameUtils.HasJoystick()) {
				UICamera.selectedObject = MainMenuGUI.SP.playButton;
			}
		}
		else {
			if (GameUtils.HasJoystick()) {
				UICamera.selectedObject = GameGUI.SP.resumeButton;
			}
		}

		PlayerManager.SP.SaveInfo();
	}
	
	void Update() {
		if (firstUpdate) {
			sfxCheckbox.isChecked = PlayerManager.SP.enableSFX;
			musicCheckbox.isChecked = PlayerManager.SP.enableMusic;
		}
		
		// Edits apply live while the panel is shown; a name of one character or fewer is ignored,
		// keeping the previous name.
		if (optionsPanel.gameObject.activeInHierarchy) {
			PlayerManager.SP.enableSFX = sfxCheckbox.isChecked;
			PlayerManager.SP.enableMusic = musicCheckbox.isChecked;
			
			if (playerNameInput.text.Length > 1) {
				PlayerManager.SP.playerName = playerNameInput.text;
			}
		}
		
		firstUpdate = false;
	}
	
	public IEnumerator OnLanguageChange(string newLanguage) {
		// New selection is "" 
		if (newLanguage == string.Empty) {
			// Refills the selection with the current language's display name, or English if its
			// code is not in the table.
			languageList.selection = LangCodeToFull(Language.CurrentLanguage().ToString());
			yield break;
		}
		
		string langCode = LangFullToCode(newLanguage);
		
		if (Language.CurrentLanguage().ToString() == langCode) {
			yield break;
		}
		
		if (new System.Collections.Generic.List<string>(Language.GetLanguages()).Contains(langCode)) {
			Language.SwitchLanguage(langCode);
		}
		else {
			Debug.LogError("Error tried switching to lang: " + newLanguage + " but we dont have this!");
		}
	    
		// Waits one frame before closing the panel and reloading the scene.
		yield return 0;
		
		OnPress_CloseOptions();
		
		Application.LoadLevel(Application.loadedLevel);
		// The reload destroys this object, so the profile kept across scenes runs the redraw.
		PlayerManager.SP.StartCoroutine(DelayedOptionsReset());
	}
	
	IEnumerator DelayedOptionsReset() {
		// Waits two frames, then clears and resets every UILabel's text to force it to refresh.
		yield return 0; 
		yield return 0; 
		
		UILabel[] labels = FindObjectsOfType(typeof(UILabel)) as UILabel[];
		
		foreach (UILabel lab in labels) {
			string txt = lab.text;
			lab.text = string.Empty;
			lab.text = txt;
		}
	}
	
	public void OnServerChange(string newServer) {
		if (newServer == string.Empty) {
			// Shows the current region again without changing anything.
			serverList.selection = PingCloudRegions.closestRegion.ToString();
			return;
		}
	
		CloudServerRegion oldSetting = PingCloudRegions.closestRegion;

	    // Any name other than EU, Japan or Asia selects US.
	    if (newServer == "EU") {
			PingCloudRegions.closestRegion = CloudServerRegion.EU;
		}
		else if (newServer == "Japan" || newServer == "Asia") {
			PingCloudRegions.closestRegion = CloudServerRegion.Japan;
		}
		else {
			PingCloudRegions.closestRegion = CloudServerRegion.US;
		}
		
		// Only a real change overrides the region and disconnects; in a game, the GoLocal
		// coroutine is then started.
		if (oldSetting != PingCloudRegions.closestRegion) {
			PingCloudRegions.OverrideRegion(PingCloudRegions.closestRegion);
			if (PhotonNetwork.connected) {
				PhotonNetwork.Disconnect();
				if (GameUtils.AreWeInGame()) {
					StartCoroutine(GameManager.SP.GoLocal());
				}
			}
		}
	}
	
	private void SetLanguages() {
		string[] langs = Language.GetLanguages();
		languageList.items.Clear();
		
		for (int i = 0; i < langs.Length; i++) {
			languageList.items.Add(LangCodeToFull(langs[i]));
		}
	}
	
	/// <summary>
	/// Falls back to English for codes missing from the table.
	/// </summary>
	private string LangCodeToFull(string code) {
		if (GetLangData().ContainsKey(code)) {
			return GetLangData()[code];
		}
		
		return "English";
	}
	
	/// <summary>
	/// Reverse lookup by display name; the first match wins and an unmatched name gives EN.
	/// </summary>
	private string LangFullToCode(string fullName) {
		foreach (var kv in GetLangData()) {
			if (kv.Value == fullName) {
				return kv.Key;
			}
		}
		
		return "EN";
	}
	
	/// <summary>
	/// Builds a new table on every call; LangCodeToFull calls it twice per lookup.
	/// </summary>
	private Dictionary<string, string> GetLangData() {
	    var dict = new Dictionary<string, string>();
	    dict.Add("AR", "العربية");
	    dict.Add("ZH", "中国的");
	    dict.Add("DE", "Deutsch");
	    dict.Add("ES", "Español");
	    dict.Add("FR", "Français");
	    dict.Add("ID", "Indonesia");
	    dict.Add("IT", "Italiano");
	    dict.Add("JA", "日本人");
	    dict.Add("NL", "Nederlands");
	    dict.Add("PL", "Polski");
	    dict.Add("PT", "Português");
	    dict.Add("PT_BR", "Português brasileiro");
	    dict.Add("RU", "Pусский");
	    dict.Add("SV", "Svensk");
	    dict.Add("TR", "Türk");
	    dict.Add("UK", "Ukrayins'ka");
	    dict.Add("EN", "English");
	    return dict;
	}
	
	static UIFont nonLatinFont;

	public static bool IsNonLatinFont() {
		return (Language.CurrentLanguage() == LanguageCode.UK || 
				Language.CurrentLanguage() == LanguageCode.JA ||
				Language.CurrentLanguage() == LanguageCode.ZH ||
				Language.CurrentLanguage() == LanguageCode.RU ||
				Language.CurrentLanguage() == LanguageCode.AR);
	}

	public static UIFont GetNonLatinFont() {
		// Loaded from Resources on first request and cached in the static field.
		if (nonLatinFont == null) {
			nonLatinFont = Resources.Load("Arial50BoldDynamic", typeof(UIFont)) as UIFont;
		}
		
		return nonLatinFont;
	}
	
	/// <summary>
	/// Affects only the labels present when it is called; labels created later keep their font.
	/// </summary>
	public static void SetNonLatinFonts() {
		if (IsNonLatinFont()) {
			UILabel[] labels = FindObjectsOfType(typeof(UILabel)) as UILabel[];
			foreach (UILabel label in labels) {
				label.font = GetNonLatinFont();
			}
		}
	}
}

/*
 * Drives an in-game HUD through a static SP instance that Awake sets: queued feedback text shown
 * one item at a time by a coroutine, a sliding general scoreboard, a separate tank battle
 * scoreboard, a timed announcement banner, an event text with a trailing number label, and a timed
 * two-line special message. Fades go through GUIUtils.AlphaTween, which relies on GUIUtils.SP
 * being set. EnableTankBattleScoreboard starts the level bar animation, which moves startLevel
 * toward endLevel, so both fields should be set before that scoreboard is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventGUI : MonoBehaviour
{
	public static EventGUI SP;
	
	public class FeedbackText{
		public string text;
		public Color color;
		public float showTime;
	}
	/// <summary>
	/// Queue of pending feedback messages. Index 0 is the one on screen, and it is removed only
	/// after its fade-out, so a nonzero count means FeedbackRoutine is running.
	/// </summary>
	List<FeedbackText> feedbackList = new List<FeedbackText>();
	
	public UILabel feedbackText;
	
	public GameObject scoreboardParent;
	public UILabel scoreboardPlayerTabText;
	public UILabel scoreboardScoreTabText;
	public UILabel scoreboardPlayers;
	public UILabel scoreboardScore;
	public UILabel scoreboardRankings;
	public UILabel infoMessageText;
	public GameObject infoMessageBackgroundGO;
	UISprite infoMessageBackground;
	
	public UISprite specialMessageBackground;
	public UILabel specialMessageTopText;
	public UILabel specialMessageBotText;
	
	public UILabel eventText;
	public UILabel eventTextNumber;
	
	/// <summary>
	/// Last requested scoreboard state; it starts false. EnableScoreboard tweens only when a call
	/// changes it.
	/// </summary>
	bool scoreBoardShown;
	
	public Transform[] scoreboardDisablers;
	
	/// <summary>
	/// Captured in Awake so SetEventText can restore the label's scale whenever the text changes.
	/// </summary>
	Vector3 originalEventScale;
	
	void Awake() {
		SP = this;
		
		// Zero scale hides the feedback label until FeedbackRoutine scales it up.
		feedbackText.transform.localScale = Vector3.zero;

		infoMessageBackground = infoMessageBackgroundGO.transform.GetComponentInChildren<UISprite>();
		
		// The special message widgets stay inactive until SpecialMessageRoutine turns them on.
		specialMessageBackground.gameObject.SetActive(false);
		specialMessageTopText.gameObject.SetActive(false);
		specialMessageBotText.gameObject.SetActive(false);
		
		originalEventScale = eventText.transform.localScale;
		
		// Non-web builds show the extra stats panel, and web builds show the MobilePromo object
		// instead.
		if (!GameUtils.IsWeb())
		{
			MobilePromo.gameObject.SetActive(false);
			extraStats.gameObject.SetActive(true);
		}
		else
		{
			MobilePromo.gameObject.SetActive(true);
			extraStats.gameObject.SetActive(false);
		}
		
		// Annoying eventtext code: make sure to set the linewidth aproperiately for each widescreen resolution
		float correctScale = 1536f * ((float)Screen.width / Screen.height);
		// The line width is the virtual GUI width at 1536 height minus 1000. At 1920x1080, 1536 *
		// 1.778 is about 2730.7, so lineWidth becomes 1730 after the int cast truncates.
		float difference = correctScale - 1000f;
		eventText.lineWidth = (int)difference;
	}
	
	
	void Start() {
		// Empty text makes SetEventAnnouncement fade the banner out, and the fade then disables
		// it.
		SetEventAnnouncement(string.Empty, -1);
	}
	
	public void ShowFeedback(string text) {		
		ShowFeedback(text, Color.black, 1f);
	}
	
	/// <summary>
	/// Starts FeedbackRoutine only when the list goes from empty to one entry, so later messages
	/// wait their turn. Each message takes about 0.25 + showTime + 0.25 seconds.
	/// </summary>
	public void ShowFeedback(string text, Color color, float textShowTime = 1f) {
		
		FeedbackText ft = new FeedbackText();
		ft.text = text;
		ft.color = color;
		ft.showTime = textShowTime;
		
		feedbackList.Add(ft);
		
		if (feedbackList.Count == 1) {
			StartCoroutine(FeedbackRoutine());
		}
	}
	
	/// <summary>
	/// Fractional levels: the integer part is the level and the fraction is the progress within it.
	/// AnimateProgressbarRoutine advances startLevel past endLevel, so startLevel stays changed
	/// after it runs.
	/// </summary>
	public float startLevel;
	public float endLevel;
	public UISlider playerLevelBar;
	public UILabel playerLevel;
	public UILabel playerLevelNext;
	
	public void AnimateProgressbar()
	{
		StartCoroutine(AnimateProgressbarRoutine());
	}

	IEnumerator AnimateProgressbarRoutine()
	{
		yield return new WaitForSeconds(1f);
		
		if(PlayerManager.SP.enableSFX) audio.Play();

		// Adds 0.005 per step, so one full level takes 200 steps. Each wait lasts at least a
		// frame, so the real speed follows the frame rate. The loop ends only once startLevel
		// exceeds endLevel, which can overshoot it by up to 0.005.
		while(startLevel <= endLevel)
		{
			float previousLevel = startLevel;
			startLevel+=0.005f;
			
			yield return new WaitForSeconds (0.001f);
			
			// The fractional part drives the bar, so 3.42 shows a 0.42 fill.
			playerLevelBar.sliderValue = startLevel % 1;
			
			// Pitch climbs by 0.001 each step and is reset to 1 after the loop.
			audio.pitch += 0.001f;
			
			float curlevel = Mathf.Floor(startLevel);
			
			playerLevel.text = curlevel.ToString();
			playerLevelNext.text = curlevel + 1 + "";
			
			// A drop in the fraction means a whole level was crossed. From 3.998 to 4.003 the
			// fraction falls from 0.998 to 0.003, so the level-up sound plays.
			if(startLevel % 1 < previousLevel % 1)
				AudioManager.SP.PlaySound("lvl-up");
		}
		audio.Stop();
		if(PlayerManager.SP.enableSFX) audio.PlayOneShot(tickerStop);
		audio.pitch = 1;
	}
	
	IEnumerator FeedbackRoutine() {
		// The count is checked on every pass, so messages added while the routine runs are still
		// shown.
		while(feedbackList.Count != 0){
			AudioManager.SP.PlaySound("whoosh");
			
			FeedbackText curText = feedbackList[0];
			float textShowTime = curText.showTime;
			feedbackText.color = curText.color;
			feedbackText.text = curText.text;
			// The label starts almost at zero scale, grows to 75 over fadeInTime, holds for
			// showTime, then shrinks back over the same fade time.
			feedbackText.transform.localScale = Vector3.one * 0.0001f;
			float fadeInTime = 0.25f;
			
			TweenScale.Begin(feedbackText.gameObject, fadeInTime, Vector3.one * 75f).method = UITweener.Method.EaseOut;
			yield return new WaitForSeconds(fadeInTime + textShowTime);
			
			TweenScale.Begin(feedbackText.gameObject, fadeInTime, Vector3.one * 0.0001f).method = UITweener.Method.EaseIn;
			yield return new WaitForSeconds(fadeInTime);
	
			// Removing the message only after its fade keeps the count at one or more during
			// display, so ShowFeedback does not start a second routine.
			feedbackList.Remove(curText);
		}
	}
	
	
	#region --- Event GUI ---
	/// <summary>
	/// Slides the scoreboard parent to local x 0 when shown and to x -750 when hidden, over half a
	/// second. Repeated calls with the same value do nothing.
	/// </summary>
	public void EnableScoreboard(bool show) {
		
		if(show != scoreBoardShown){
			scoreBoardShown = show;
			Vector3 pos = show ? Vector3.zero : new Vector3(-750, 0, 0);
			TweenPosition.Begin(scoreboardParent, 0.5f, pos).method = UITweener.Method.EaseOut;
		}
	}
	
	public GameObject TBSB_Parent;
	public UILabel TBSB_Players;
	public UILabel TBSB_Score;
	public UILabel TBSB_Kills;
	public UILabel TBSB_Deaths;
	public UILabel TBSB_Wins;
	public UILabel TBSB_Rankings;
	
	/// <summary>
	/// Swaps between the tank battle scoreboard and the general one. Showing it hides the general
	/// scoreboard, each scoreboardDisablers object and, on mobile, the mobile buttons, and sets
	/// GameGUI.showingMenu. Hiding reverses these and calls MobileGUI.SP.OnDisable.
	/// </summary>
	public void EnableTankBattleScoreboard(bool show) {
		
		Debug.Log("EnableTankBattleScoreboard " + show);
		
		if(show){
			// Sets the bar to the starting fraction first, so it does not show an old value during
			// the animation's one-second delay.
			playerLevelBar.sliderValue = startLevel % 1;
			AnimateProgressbar();
		}
		
		showingTankScoreboard = show;
		TBSB_Parent.SetActive(show);
		
		EnableScoreboard(!show);
		
		foreach(Transform t in scoreboardDisablers)
			t.gameObject.SetActive(!show);
		
		if(GameUtils.IsMobile())
		{
			GameGUI.SP.mobileButtons.gameObject.SetActive(!show);
			if(!show)
				MobileGUI.SP.OnDisable();
		}
		
		GameGUI.showingMenu = show;
	}
	
	public void SetScoreTabText(string text) {
		scoreboardScoreTabText.text = text + ":";
	}
	
	/// <summary>
	/// Builds one newline-separated string per column, with a row per player in array order.
	/// Rankings is indexed in step with players, so it must be at least as long.
	/// </summary>
	public void UpdateTankBattleScoreboard(PhotonPlayer[] players, int[] rankings) {
		
		string pText = string.Empty;
		string sText = string.Empty;
		string rText = string.Empty;
		string kText = string.Empty;
		string dText = string.Empty;
		string wText = string.Empty;
		
		for (int i=0; i < players.Length; i++) {
			PhotonPlayer player = players[i];

			string devSuffix = string.Empty;

			if (Application.isEditor)
				devSuffix = player.isMasterClient ? " (MC)" : string.Empty;
			
			// NGUI color tags give the local player's rows their own color, and each entry ends
			// with [-] to restore the previous color.
			string tColor = player.isLocal ? "[80FF80]" : "[FFFFFF]";
			pText += tColor + GameManager.SP.GetName(player) + devSuffix + "[-]\n";
			// A rank of 0 leaves a blank score row so the columns stay aligned, and the rank
			// column shows a dash.
			if (rankings[i] == 0) { // When the rank is null, we ignore the player, probably because he's died OR DIDN'T GET IN THE ARENA YET :)
				sText += "\n";
			} else {
				// The score property is unboxed as float, so it must be stored as a float; it is
				// floored for display.
				sText += tColor + Mathf.Floor((float)player.customProperties["score"]) + "\n[-]";
			}
			string r = rankings[i] == 0 ? "-" : rankings[i].ToString ();
			rText += r + "\n";
			if(player.customProperties["kills"] != null)
				kText += tColor + (int)player.customProperties["kills"] + "\n[-]";
			if(player.customProperties["deaths"] != null)
				dText += tColor + (int)player.customProperties["deaths"] + "\n[-]";
			if(player.customProperties["totalwins"] != null)
				wText += tColor + ((float)player.customProperties["totalwins"]) + "\n[-]";
		}
		
		TBSB_Players.text = pText;
		TBSB_Rankings.text = rText;
		TBSB_Score.text = sText;
		TBSB_Kills.text = kText;
		TBSB_Deaths.text = dText;
		TBSB_Wins.text = wText;
		
		float curlevel = Mathf.Floor(startLevel);
			
		playerLevel.text = curlevel.ToString();
		playerLevelNext.text = curlevel + 1 + "";
		
		// The GetType comparison matches only Event_TankBattle itself, not subclasses. extraStats1
		// and extraStats3 hold the localized row titles, and extraStats2 and extraStats4 hold the
		// values in the same row order.
		if(EventManager.SP.currentEvent && EventManager.SP.currentEvent.GetType() == typeof(Event_TankBattle)){
			Event_TankBattle e = (Event_TankBattle)EventManager.SP.currentEvent;
			
			extraStats1.text = Language.Get("STAT_TOTALCASH", "MainMenu") 
				+ "\n" + Language.Get("TANKBATTLE_KILLSTREAK", "TankBattle") 
				+ "\n" + Language.Get("TANKBATTLE_MULTIKILL", "TankBattle")
				+ "\n" + Language.Get("TANK_STATS_STREAK", "TankBattle") 
				+ "\n" + Language.Get("TANKBATTLE_REVENGE", "TankBattle") 
				+ "\n" + Language.Get("TANKBATTLE_COMEBACK", "TankBattle");
			// Cash earned is the current cash minus the amount recorded in statsCashBegin.
			extraStats2.text = (PlayerManager.SP.GetCash() - e.statsCashBegin) + "\n"
				+ e.statsKillstreaks + "\n"
				+ e.statsMultikills  + "\n"
				+ e.statsStreakenders + "\n"
				+ e.statsRevenges + "\n"
				+ e.statsComebacks;
				
			extraStats3.text = Language.Get("TANK_STATS_WIN", "TankBattle") + "\n" + Language.Get("TANKBATTLE_KILLS", "TankBattle") 
				+ "\n" + Language.Get("TANKBATTLE_DEATHS", "TankBattle") 
				+ "\n" + Language.Get("TANKBATTLE_SUICIDE", "TankBattle") + "\n" + Language.Get("TANKBATTLE_AIRSHOT", "TankBattle") 
				+ "\n" + Language.Get("TANK_STATS_LONGSHOT", "TankBattle");

			extraStats4.text = e.GetPlayerReward() + "\n"
				+ PhotonNetwork.player.customProperties["kills"] + "\n"
				+ PhotonNetwork.player.customProperties["deaths"] + "\n"
				+ e.statsSuicides + "\n"
				+ e.statsInAirKills + "\n"
				+ e.statsLongshots;
		}
	}
	
	/// <summary>
	/// The score column shows totalwins when no event is running, otherwise the current event's
	/// FormatScore of the score property. The scoreboardRankings label receives each player's
	/// level, not a rank.
	/// </summary>
	public void UpdateScoreboard(PhotonPlayer[] players, int[] rankings) {
		
		bool noEvent = EventManager.SP.currentEvent == null;
		
		string pText = string.Empty;
		string sText = string.Empty;
		string rText = string.Empty;
		
		for (int i=0; i < players.Length; i++) {
			PhotonPlayer player = players[i];
			
			string devSuffix = string.Empty;
			if (Application.isEditor)
				devSuffix = player.isMasterClient ? " (MC)" : string.Empty;
			string tColor = player.isLocal ? "[80FF80]" : "[FFFFFF]";
			
			// The player marked in EventManager.SP.markPlayerAsYellow gets an override color tag.
			if(EventManager.SP.markPlayerAsYellow == player)
				tColor = "[ff4500]";
			
			// Level defaults to 1 and is read from plevel normally, or from blevel in tank mode.
			int level = 1;
			if(!GameUtils.IsInTankMode()){
				if(player.customProperties.ContainsKey("plevel"))
					level = (int)player.customProperties["plevel"];
			} else {
				if(player.customProperties.ContainsKey("blevel"))
					level = (int)player.customProperties["blevel"];
			}
			
			pText += tColor + GameManager.SP.GetName(player) + devSuffix + "[-]\n";
			if (rankings[i] == 0) { // When the rank is null, we ignore the player, probably because he's died OR DIDN'T GET IN THE ARENA YET :)
				sText += "\n";
			} else if(noEvent){
				sText += tColor + ((float)player.customProperties["totalwins"]) + "\n[-]";
			} else {
				sText += tColor + EventManager.SP.currentEvent.FormatScore((float)player.customProperties["score"]) + "\n[-]";
			}
			rText += level + "\n";
		}

		// The disconnected notice is appended as an extra row to the players column only.
		if( PlatformQualitySettings.mayConnect )
		{
			if( PhotonNetwork.offlineMode || !PhotonNetwork.connected )
			{
				pText += "[BDBDBD]" + Language.Get("MENU_CONNECT_DISC", "Game") + "[-]\n";
			}
		}

		scoreboardRankings.text = rText;
		scoreboardPlayers.text = pText;
		
		// Places the score column 25 units right of whichever is wider: the player names or their
		// tab header, each measured as printed size times the label's x scale. Names 300 wide and
		// a header 120 wide, both at x 100, give max(425, 245) = 425.
		float offsetMax = 25f;
		Vector2 size = scoreboardPlayers.font.CalculatePrintedSize(pText, true, UIFont.SymbolStyle.Uncolored) * scoreboardPlayers.transform.localScale.x;
		Vector2 tabSize = scoreboardPlayerTabText.font.CalculatePrintedSize(scoreboardPlayerTabText.text, true, UIFont.SymbolStyle.Uncolored) * scoreboardPlayerTabText.transform.localScale.x;
		
		float xScore = scoreboardPlayers.transform.localPosition.x + size.x + offsetMax;
		float xScoreTab = scoreboardPlayerTabText.transform.localPosition.x + tabSize.x + offsetMax;
		
		scoreboardScore.transform.localPosition = new Vector3(Mathf.Max(xScore, xScoreTab), scoreboardScore.transform.localPosition.y, scoreboardScore.transform.localPosition.z);
		
		scoreboardScoreTabText.transform.localPosition = new Vector3(Mathf.Max(xScore, xScoreTab), scoreboardScoreTabText.transform.localPosition.y, scoreboardScoreTabText.transform.localPosition.z);
		
		scoreboardScore.text = sText;
	}
	
	/// <summary>
	/// Empty text fades the banner to alpha 0 and AlphaTween then disables it. Other text fades the
	/// banner in only while it is disabled, so repeated updates do not restart the fade. A pending
	/// removal is always cancelled, and a positive delay schedules a new one.
	/// </summary>
	public void SetEventAnnouncement(string infoMessage, float delayToRemove=-1) {
		
		infoMessageText.text = infoMessage;

		if (infoMessage == string.Empty)
			GUIUtils.AlphaTween(infoMessageBackground, 0, .5f, UITweener.Method.EaseIn);
		else if (infoMessageBackground.enabled == false)
		{
			infoMessageBackground.enabled = true;
			GUIUtils.AlphaTween(infoMessageBackground, 1, .5f, UITweener.Method.EaseOut);
		}

		// StopCoroutine with a name stops only coroutines started by name, which is why
		// RemoveAnnouncement is started with the string overload.
		StopCoroutine("RemoveAnnouncement");
		if (delayToRemove > 0)
			StartCoroutine("RemoveAnnouncement", delayToRemove);
	}

	public IEnumerator RemoveAnnouncement(float duration)
	{
		yield return new WaitForSeconds(duration);
		// Empty text fades the banner out, and -1 schedules no further removal.
		SetEventAnnouncement("", -1);
	}
	
	public void SetEventText(string infoMessage) {
		SetEventText (infoMessage, string.Empty);
	}
	
	public void SetEventText(string infoMessage, int quickChangingNumberAtTheEnd) {
		// The integer passes through GameUtils.MinSecFormat before display.
		SetEventText (infoMessage, GameUtils.MinSecFormat(quickChangingNumberAtTheEnd));
	}
	
	public void SetEventText(string infoMessage, string quickChangingNumberAtTheEnd) {
		if (infoMessage != eventText.text)
		{
			eventText.transform.localScale = originalEventScale;
		}

		eventText.text = infoMessage;
		eventTextNumber.text = quickChangingNumberAtTheEnd;
		eventTextNumber.transform.localScale = eventText.transform.localScale;

		// The number label sits half the text's printed width to the right of the event text
		// position. A 400-wide text at scale 1 puts it 200 to the right.
		float xScore = eventText.font.CalculatePrintedSize(infoMessage, true, UIFont.SymbolStyle.Uncolored).x * eventText.transform.localScale.x;
		eventTextNumber.transform.localPosition = eventText.transform.localPosition + new Vector3(xScore * .5f, 0, 0);
	}
	#endregion


	public void ShowSpecialMessage(string topText, string botText, float textShowTime) {
		
		specialMessageTopText.text = topText;
		specialMessageBotText.text = botText;
		
		// Restarting by name cuts the previous message's timer short. The new routine reactivates
		// the widgets, so they stay visible.
		StopCoroutine("SpecialMessageRoutine");
		StartCoroutine("SpecialMessageRoutine", textShowTime);
	}
	
	/// <summary>
	/// Shows the special message widgets that Awake deactivates for the given time, then hides them again.
	/// </summary>
	IEnumerator SpecialMessageRoutine(float textShowTime) {
		
		specialMessageBackground.gameObject.SetActive(true);
		specialMessageTopText.gameObject.SetActive(true);
		specialMessageBotText.gameObject.SetActive(true);
		
		float fadeInTime = 0.25f;
		
		// No fade runs here; fadeInTime only adds 0.25 s to the visible time.
		yield return new WaitForSeconds(fadeInTime + textShowTime);
		
		specialMessageBackground.gameObject.SetActive(false);
		specialMessageTopText.gameObject.SetActive(false);
		specialMessageBotText.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Set by EnableTankBattleScoreboard.
	/// </summary>
	[HideInInspector]
	public bool showingTankScoreboard = false;
	
	public UILabel extraStats1;
	public UILabel extraStats2;
	public UILabel extraStats3;
	public UILabel extraStats4;
	public Transform extraStats;
	
	public Transform MobilePromo;
	
	public AudioClip tickerStop;
}

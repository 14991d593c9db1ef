/*
 * Drives the tutorial as a static step machine. state starts at MainMenu, NextTut moves it forward
 * one enum value at a time and refreshes TutorialGUI, and the Ingame step ends it. Completion is
 * saved in PlayerPrefs and read through HasFinishedTutorial.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {

	public static TutorialState state = TutorialState.MainMenu; 


	public static void StartTut(){
		state = TutorialState.MainMenu;
		TutorialGUI.SP.SetTutorial();
	}
	
	
	public static bool HasFinishedTutorial(){
		// Tank-battle web builds count as finished without a saved flag.
		if(GameUtils.buildSettings.tankBattle && GameUtils.IsWeb())
			return true;
		
		return PlayerPrefs.GetInt("finishedTutorial", 0) == 1;
	}
	
	public static bool DoingTutorial(){
		// Because state starts at MainMenu, this stays true until NextTut passes the Ingame step.
		return state!=TutorialState.None;
	}
	
	public static bool DoneTankTutorial()
	{
		return PlayerPrefs.GetInt("finishedTankTutorial", 0) == 1;
	}
	
	public static void EndTutorial(){
		MINEVELAnalyticsLayer.TrackEvent("game.tutorial.finished");
		
		PlayerPrefs.SetInt("finishedTutorial", 1);
		TutorialGUI.SP.SetTutorial();
		
		// When connecting is not allowed, a popup explains it, worded for mobile or for other
		// platforms; tank-battle builds show nothing.
		if(!PlatformQualitySettings.mayConnect)
		{
			if(!GameUtils.buildSettings.tankBattle)
			{
				if(GameUtils.IsMobile())
					GUIUtils.SP.ShowPopup(Language.Get("POPUP_LOWENDDEVICE_TITLE", "MainMenu"), Language.Get("POPUP_LOWENDDEVICE", "MainMenu"), 
				                      Language.Get("POPUP_UNDERSTOOD", "MainMenu"));
				else
					GUIUtils.SP.ShowPopup(Language.Get("POPUP_MULTIPLAYERDISABLED", "MainMenu"), Language.Get("POPUP_LOWENDDEVICE", "MainMenu"), 
	                                      Language.Get("POPUP_UNDERSTOOD", "MainMenu"));
			}
		}
	}
	public static void NextTut(){
		MINEVELAnalyticsLayer.TrackEvent("game.tutorial.next");
		
		// Does nothing once finished. The Ingame step ends the tutorial and clears state; any
		// other step moves to the next enum value, so the steps must be numbered consecutively.
		if(!HasFinishedTutorial())
		{
			if(state == TutorialState.Ingame)
			{
				EndTutorial();
				state = TutorialState.None;

			}else
			{
				state = (TutorialState)((int)state + 1);
				TutorialGUI.SP.SetTutorial();
			}
		}
	}
}

/*
 * Gives popup and timing helpers through a static SP instance set in Awake. These cover delayed
 * deactivation or disabling via coroutines, alpha tweens that disable a widget after fading to
 * zero, and the virtual GUI width for a fixed 1536 height. A modal popup shows either one button
 * or a yes/no pair whose choice goes to a stored callback. The static AlphaTween overloads call
 * SP, so an instance must have woken first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class GUIUtils : MonoBehaviour {

	/// <summary>
	/// The fixed virtual height that GetGUIWidth scales by the screen's aspect ratio.
	/// </summary>
	public const float GUIHeight = 1536f;

 
	public GameObject popupRoot;
	public UILabel titleLabel;
	public UILabel textLabel;
	public UILabel buttonLabel;
	public UILabel buttonLabelYes;
	public UILabel buttonLabelNo;
	public GameObject okButton; // Used to focus joystick after popup
	public GameObject steamImage;

	/// <summary>
	/// Set by ShowPopupYesNo, overwriting any earlier callback; the OK path never invokes it.
	/// </summary>
	Action<bool> yesNoPopup;
	
	public static GUIUtils SP = null;

	private static bool spinningEnabled = false;

	void Awake() {
		SP = this;
	}

	public void Deactivate(GameObject go, float time) {
		StartCoroutine(DeactivateRoutine(go, time));
	}
	
	IEnumerator DeactivateRoutine(GameObject go, float time) {
		yield return new WaitForSeconds(time);
		
		// Destroyed Unity objects compare equal to null, so a target destroyed during the wait is
		// skipped.
		if (go != null)
			go.SetActive(false);
	}

	public void Disable(MonoBehaviour go, float time) {
		StartCoroutine(DisableRoutine(go, time));
	}
	
	IEnumerator DisableRoutine(MonoBehaviour go, float time) {
		yield return new WaitForSeconds(time);
		
		if (go != null)
			go.enabled = false;
	}
	
	public static void AlphaTween(UIWidget tweenObject, float endAlpha, float duration, UITweener.Method tweenMethod) {
		TweenAlpha.Begin(tweenObject.gameObject, duration, endAlpha).method = tweenMethod;
		// The exact zero check disables the widget after the tween's duration, when it has become
		// fully transparent.
		if(endAlpha == 0){
			SP.Disable(tweenObject, duration);
		}
	}
	
	public static void AlphaTween(UIWidget tweenObject, float startAlpha, float endAlpha, float duration, UITweener.Method tweenMethod) {
		tweenObject.alpha = startAlpha;
		TweenAlpha.Begin(tweenObject.gameObject, duration, endAlpha).method = tweenMethod;
		if(endAlpha == 0){
			SP.Disable(tweenObject, duration);
		}
	}
	
	public static float GetGUIWidth() {
		// The float cast avoids integer division. At 1920x1080 the result is 1.778 * 1536, about
		// 2730.7.
		return (float)Screen.width/Screen.height * GUIHeight;
	}
	
	public void ShowPopup(string title, string message, string buttonTitle) {
		
		popupRoot.SetActive(true);

		steamImage.SetActive(false);
		buttonLabel.text = buttonTitle;
		titleLabel.text = title;
		textLabel.text = message;
		
		buttonLabel.transform.parent.gameObject.SetActive(true);
		buttonLabelYes.transform.parent.gameObject.SetActive(false);
		buttonLabelNo.transform.parent.gameObject.SetActive(false);

		// With a joystick, the OK button gets focus so the popup can be dismissed without a
		// pointer.
		if (GameUtils.HasJoystick())
			UICamera.selectedObject = okButton;
	}

	public void SteamClicked() {

		// Counts clicks in PlayerPrefs, starting from 0 when the key is absent.
		PlayerPrefs.SetInt("ClickedSteam", PlayerPrefs.GetInt("ClickedSteam", 0)+1);
		Application.OpenURL("http://steamcommunity.com/sharedfiles/filedetails/?id=190279143");
	}
	
	public void ShowPopupYesNo(string title, string message, string buttonTitleYes, string buttonNo, Action<bool> callback) {
		popupRoot.SetActive(true);
		
		buttonLabelYes.text = buttonTitleYes;
		buttonLabelNo.text = buttonNo;
		titleLabel.text = title;
		textLabel.text = message;
		
		buttonLabel.transform.parent.gameObject.SetActive(false);
		buttonLabelYes.transform.parent.gameObject.SetActive(true);
		buttonLabelNo.transform.parent.gameObject.SetActive(true);
		
		this.yesNoPopup = callback;
	}
	
	/// <summary>
	/// The popup closes before the callback runs, so a callback may open a new popup.
	/// </summary>
	void PopupYesPressed() {
		popupRoot.SetActive(false);
		if(yesNoPopup != null) yesNoPopup(true);
	}
	
	void PopupNoPressed() {
		popupRoot.SetActive(false);
		if(yesNoPopup != null) yesNoPopup(false);
	}
	
	/// <summary>
	/// Closes the popup without calling yesNoPopup.
	/// </summary>
	void PopupOKPressed() {
		popupRoot.SetActive(false);
	}

	public static void EnableLoadingWheel()
	{
		// Only the static flag changes; repeated calls with the same state return early.
		if (spinningEnabled) return;	// Cancel enabling
		spinningEnabled = true;
	}

	public static void DisableLoadingWheel()
	{
		if (!spinningEnabled) return;	// Cancel disabling
		spinningEnabled = false;
	}
}

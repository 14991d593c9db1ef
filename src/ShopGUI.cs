/*
 * Controls the shop window. Opening logs an analytics event, shows the cash panel and current
 * cash, and shows the ad text only if ad removal was not bought. On the macOS player the bundle
 * and booster tabs are hidden. SwitchPanel keeps exactly one of the three sub-panels active and
 * records it.
 */
using UnityEngine;

public class ShopGUI : MonoBehaviour {
	public static ShopGUI SP = null;
	
	public GameObject adTextGO;
	
	public UIPanel mainPanel;
	
	public UILabel cashText;
	
	public enum PanelState {
		cash,
		booster,
		bundles
	}
	
	public UIPanel boosterPanel;
	public UIPanel cashPanel;
	public UIPanel bundlesPanel;
	
	public GameObject bundlesGO;
	public GameObject boosterGO;
	
	public PanelState panelState = PanelState.cash;
	
	void Awake() {
		SP = this;
		mainPanel.gameObject.SetActive(false);
	}
	
	public bool isVisible {
		get {
			return mainPanel.gameObject.activeInHierarchy;
		}
	}
	
	public void OpenShopWindow() {
		MINEVELAnalyticsLayer.TrackEvent("business.store.entered");
		mainPanel.gameObject.SetActive(true);
		
		SwitchPanel(PanelState.cash);
		UpdateCash();
		
		adTextGO.SetActive(!M2HIAP.hasBoughtAdRemove);
		
		if (Application.platform == RuntimePlatform.OSXPlayer) {
			bundlesGO.SetActive(false);
			boosterGO.SetActive(false);
		}
	}
	
	public void CloseShopWindow() {
		MINEVELAnalyticsLayer.TrackEvent("business.store.closed");
		GUIUtils.SP.Deactivate(mainPanel.gameObject, 0.0f);
	}
	
	public void UpdateCash() {
		// N0 formats with group separators and no decimals, e.g. 12345 as 12,345 in an English
		// culture.
		cashText.text = PlayerManager.SP.GetCash().ToString("N0");
	}
	
	public void SwitchPanel(PanelState panel) {
		cashPanel.gameObject.SetActive(panel == PanelState.cash);
		boosterPanel.gameObject.SetActive(panel == PanelState.booster);
		bundlesPanel.gameObject.SetActive(panel == PanelState.bundles);
		
		panelState = panel;
	}
}

/*
 * Store badges are kept active only in web builds. Each press handler in a web build first tries
 * the SelriNexAPI bridge, and otherwise opens a fixed store address. On the macOS player two of
 * the badges are removed.
 */
using UnityEngine;

public class MobileBadges : MonoBehaviour {
	void Start () {
		if (!GameUtils.IsWeb()) {
			gameObject.SetActive(false);
		}
		
		if (Application.platform == RuntimePlatform.OSXPlayer) {
			Destroy(transform.FindChild("amazonBadge").gameObject);
			Destroy(transform.FindChild("googleBadge").gameObject);
		}
	}
	
	void OnPress_Amazon() {
		if (SelriNexAPI.SP != null && GameUtils.IsWeb()) {
			// A false return from OpenAmazonLink falls through to the direct address.
			if (SelriNexAPI.SP.OpenAmazonLink()) {
				return;
			}
		}
		
		GameUtils.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=com.selrinex.a10.amazon.crashdrive2");
	}
	
	void OnPress_Google() {
		if (SelriNexAPI.SP != null && GameUtils.IsWeb()) {
			SelriNexAPI.SP.OpenGooglePlayLink();
		}
		else {
			GameUtils.OpenURL("https://play.google.com/store/apps/details?id=com.selrinex.a10.google.crashdrive2");
		}
	}
	
	void OnPress_iPhone() {
		if (SelriNexAPI.SP != null && GameUtils.IsWeb()) {
			SelriNexAPI.SP.OpenAppStoreLink();
		}
		else {
			GameUtils.OpenURL("https://itunes.apple.com/us/app/crash-drive-3d-2/id728452378?ls=1&mt=8");
		}
	}
}

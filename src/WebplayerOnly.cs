/*
 * Hides the object when there is no keyboard or when the last loaded level was 2.
 */
using UnityEngine;

public class WebplayerOnly : MonoBehaviour {
	void Start () {
		if (!GameUtils.HasKeyboard() || GameUtils.lastLevelLoaded == 2) {
			gameObject.SetActive(false);
		}
	}
}

/*
 * Forces the sprite to white when it is created within the first five seconds of play.
 */
using UnityEngine;

public class SetColorTintFadeIn : MonoBehaviour {
	void Start () {
		if (Time.time < 5) {
			GetComponent<UISprite>().color = Color.white;
		}
	}
}

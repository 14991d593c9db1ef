/*
 * Enables sharpening only on Steam builds at quality three or higher, excluding macOS players.
 */
using UnityEngine;

public class Sharpen : MonoBehaviour {

	public CC_Sharpen sharpen;
	
	void Start () {
		if (GameUtils.IsSteam()
			&& QualitySettings.GetQualityLevel() >= 3 && Application.platform != RuntimePlatform.OSXPlayer)
			sharpen.enabled = true; else sharpen.enabled = false;
	}
}

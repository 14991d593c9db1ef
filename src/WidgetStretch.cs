/*
 * Every frame, in the editor as well, sets the x scale to screen aspect times GUIHeight times
 * extraMultiplier; e.g. 16:9 with a height of 720 gives 1280.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WidgetStretch : MonoBehaviour {
	
    public float extraMultiplier = 1;

    void Start() {

	}
	
	// Update is called once per frame
	void Update () {
        Vector3 scale = transform.localScale;
        float aspect = ((float)Screen.width / Screen.height);
        scale.x = aspect * GUIUtils.GUIHeight * extraMultiplier;
        transform.localScale = scale;
	}
}

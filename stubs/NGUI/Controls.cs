// Stand-in for NGUI 2.x controls and input (UIInput, UIPopupList, UICheckbox, UISlider, UIImageButton, UIButtonKeys, UIDraggablePanel, UICamera): plain state, NGUI's messages where the game relies on them.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	/// <summary>The label that shows the typed text, if the scene gives one.</summary>
	public UILabel label;
	string textValue = "";

	public string text
	{
		get { return textValue; }
		set
		{
			textValue = value ?? "";
			if (label != null) label.text = textValue;
		}
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	/// <summary>A new selection is sent to eventReceiver as the message functionName, with the selected item as its string argument.</summary>
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	/// <summary>The label that shows the selection, if the scene gives one.</summary>
	public UILabel textLabel;
	// Nothing is chosen until the first assignment, so even a first "" counts as a change.
	string selected;

	public string selection
	{
		set
		{
			if (selected == value) return;
			selected = value;
			if (textLabel != null) textLabel.text = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, value ?? "", SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UICheckbox : MonoBehaviour
{
	public bool isChecked = true;

	/// <summary>A click toggles it, as a player's click on the box does.</summary>
	void OnClick() { if (enabled) isChecked = !isChecked; }
}

public class UISlider : MonoBehaviour
{
	float current;
	public float sliderValue { get { return current; } set { current = Mathf.Clamp01(value); } }
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public bool isEnabled = true;
}

public class UIButtonKeys : MonoBehaviour
{
	public UIButtonKeys selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
}

public class UIDraggablePanel : MonoBehaviour
{
	/// <summary>The axis the content moves along, and how far one unit of Scroll moves it.</summary>
	public Vector3 scale = Vector3.up;
	public float scrollSpeed = 500f;

	/// <summary>Moves the content: a positive delta (stick up) brings earlier content into view.</summary>
	public void Scroll(float delta)
	{
		transform.localPosition -= scale * (delta * scrollSpeed);
	}
}

public class UICamera : MonoBehaviour
{
	/// <summary>The widget that has keyboard/joystick focus.</summary>
	public static GameObject selectedObject;

	/// <summary>Sends the message funcName with obj to go, if go is there.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}

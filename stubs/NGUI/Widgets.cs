// Stand-in for NGUI 2.x widgets and panels (UIWidget, UILabel, UISprite, UIFilledSprite, UITexture, UIFont, UIPanel): they keep their state, nothing is drawn.
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	/// <summary>Shown to a player: enabled, in an active hierarchy, and not faded out by its own alpha or any parent panel's.</summary>
	public bool isVisible
	{
		get
		{
			if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
			float a = alpha;
			for (Transform t = transform; t != null; t = t.parent)
			{
				UIPanel p = t.GetComponent<UIPanel>();
				if (p != null) a *= p.alpha;
			}
			return a > 0.001f;
		}
	}
}

public class UILabel : UIWidget
{
	public int lineWidth;
	string textValue = "";
	UIFont fontValue;
	static UIFont defaultFont;

	public string text
	{
		get { return textValue; }
		set { textValue = value ?? ""; }
	}

	/// <summary>The label's font; a label the scene gave none measures with a default font.</summary>
	public UIFont font
	{
		get
		{
			if (fontValue != null) return fontValue;
			if (defaultFont == null) defaultFont = new UIFont();
			return defaultFont;
		}
		set { fontValue = value; }
	}
}

public class UISprite : UIWidget
{
	public string spriteName = "";
}

public class UIFilledSprite : UISprite
{
	float fill = 1f;
	public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIPanel : MonoBehaviour
{
	/// <summary>Multiplies the alpha of every widget below the panel (TweenAlpha fades a panel through it).</summary>
	public float alpha = 1f;
}

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None, Uncolored }

	/// <summary>Average glyph width, in units of the font size (a line is 1 high).</summary>
	public float glyphWidth = 0.5f;

	static readonly Regex colorCodes = new Regex(@"\[[0-9A-Fa-f]{6}\]|\[-\]");

	/// <summary>Printed size in units of the font size: the longest line's characters by the line count. With encoding, [RRGGBB] and [-] codes are not printed.</summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		if (encoding) text = colorCodes.Replace(text, "");
		string[] lines = text.Split('\n');
		int longest = 0;
		foreach (string line in lines) if (line.Length > longest) longest = line.Length;
		return new Vector2(longest * glyphWidth, lines.Length);
	}
}

using UnityEngine;

/// <summary>
/// The tutorial box of each scene: the text of the current step (Tutorial.state), and the tank
/// tutorial in the tank level.
/// </summary>
public class TutorialGUI : MonoBehaviour
{
	public static TutorialGUI SP;

	public GameObject tutorialPanel;
	public UILabel tutorialLabel;
	/// <summary>
	/// Seconds the in-game step and the tank tutorial stay up before they end.
	/// </summary>
	public float endDelay = 10f;

	/// <summary>
	/// Runs before any Start, so a returning player is out of the tutorial before the menu, the
	/// garage or the ads ask Tutorial.DoingTutorial.
	/// </summary>
	void Awake()
	{
		SP = this;
		SetTutorial();
	}

	/// <summary>
	/// Shows the step of Tutorial.state. A player who finished the tutorial before is not put back
	/// into it. The car tutorial is not shown in tank scenes.
	/// </summary>
	public void SetTutorial()
	{
		if (Tutorial.HasFinishedTutorial())
		{
			Tutorial.state = TutorialState.None;
		}
		bool show = Tutorial.DoingTutorial() && !GameUtils.IsInTankMode();
		tutorialPanel.SetActive(show);
		if (show)
		{
			tutorialLabel.text = Language.Get("TUTORIAL_" + Tutorial.state.ToString().ToUpper(), "Tutorial");
		}
	}

	/// <summary>
	/// The level has faded in: the in-game step shows for endDelay seconds, then the tutorial ends.
	/// </summary>
	public void InvokeEnd()
	{
		SetTutorial();
		Invoke("EndTutorial", endDelay);
	}

	void EndTutorial()
	{
		// Whichever step the player skipped to, playing a level is the last one.
		if (Tutorial.DoingTutorial())
		{
			Tutorial.state = TutorialState.Ingame;
			Tutorial.NextTut();
		}
	}

	/// <summary>
	/// The first tank level: the tank tutorial shows for endDelay seconds, then counts as done
	/// (pref finishedTankTutorial, Tutorial.DoneTankTutorial).
	/// </summary>
	public void InvokeTankTutorial()
	{
		tutorialPanel.SetActive(true);
		tutorialLabel.text = Language.Get("TUTORIAL_TANK", "Tutorial");
		Invoke("EndTankTutorial", endDelay);
	}

	void EndTankTutorial()
	{
		PlayerPrefs.SetInt("finishedTankTutorial", 1);
		SetTutorial();
	}
}

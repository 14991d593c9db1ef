using UnityEngine;

public class TutorialGUI : MonoBehaviour
{
	public static TutorialGUI SP;

	void Awake()
	{
		SP = this;
	}

	/// <summary>
	/// Shows the step of Tutorial.state.
	/// </summary>
	public void SetTutorial()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public void InvokeEnd()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public void InvokeTankTutorial()
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}

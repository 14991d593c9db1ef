using System.Collections.Generic;

/// <summary>
/// The tricks done in one go. score is set by VehicleStunting.UpdateComboInfo.
/// </summary>
[System.Serializable]
public class Combo
{
	public int score;
	public List<Trick> tricks = new List<Trick>();

	/// <summary>
	/// Adds to the open trick of this type, or opens one.
	/// </summary>
	public void DoTrick(TrickType type)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public void DoTrick(TrickType type, float amount)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	/// <summary>
	/// Closes the open trick of this type, so the next DoTrick of the type opens a new one.
	/// </summary>
	public void FinishTrick(TrickType type)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	/// <summary>
	/// Adds a Gap trick worth a fixed number of points, named after the gap.
	/// </summary>
	public void DoGap(string name, int points)
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}

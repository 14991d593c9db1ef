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
		DoTrick(type, 1);
	}

	/// <summary>
	/// Amounts of the same open trick add up, e.g. Airtime 0.02 s per step. Instant tricks
	/// (VehicleStunting.instantTricks) are closed at once, so each call counts as a trick of its own.
	/// </summary>
	public void DoTrick(TrickType type, float amount)
	{
		Trick trick = GetOpenTrick(type);
		if (trick == null)
		{
			trick = new Trick();
			trick.trickType = type;
			tricks.Add(trick);
		}
		trick.amount += amount;

		if (System.Array.IndexOf(VehicleStunting.instantTricks, type) != -1)
			trick.finished = true;
	}

	/// <summary>
	/// Closes the open trick of this type, so the next DoTrick of the type opens a new one.
	/// </summary>
	public void FinishTrick(TrickType type)
	{
		Trick trick = GetOpenTrick(type);
		if (trick != null)
			trick.finished = true;
	}

	/// <summary>
	/// Adds a Gap trick worth a fixed number of points, named after the gap.
	/// </summary>
	public void DoGap(string name, int points)
	{
		Trick trick = new Trick();
		trick.trickType = TrickType.Gap;
		trick.amount = 1;
		trick.score = points;
		trick.trickString = name;
		trick.finished = true;
		tricks.Add(trick);
	}

	Trick GetOpenTrick(TrickType type)
	{
		for (int i = tricks.Count - 1; i >= 0; i--)
		{
			if (tricks[i].trickType == type && !tricks[i].finished)
				return tricks[i];
		}
		return null;
	}
}

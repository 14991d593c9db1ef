using System.Collections.Generic;

/// <summary>
/// The combos of one stunt run, paid out when it ends. score is set by
/// VehicleStunting.UpdateSequenceInfo.
/// </summary>
[System.Serializable]
public class Sequence
{
	public List<Combo> combos = new List<Combo>();
	public int score;
}

/// <summary>
/// One trick inside a combo. amount accumulates (half-turns, metres, seconds, flips);
/// VehicleStunting.UpdateTrickInfo turns it into score and trickString.
/// </summary>
[System.Serializable]
public class Trick
{
	public TrickType trickType;
	public float amount;
	public int score;
	public string trickString = "";

	/// <summary>
	/// Closed by Combo.FinishTrick (instant tricks and gaps close at once); a closed trick takes no more amount.
	/// </summary>
	[System.NonSerialized] public bool finished;
}

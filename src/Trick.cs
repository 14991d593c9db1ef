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
}

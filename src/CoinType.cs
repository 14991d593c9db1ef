/// <summary>
/// Random is resolved by Coin.SetCoinType into Yellow, Blue or Red.
/// </summary>
public enum CoinType
{
	Yellow,
	Blue,
	Red,
	Random
}

/// <summary>
/// The build flavour: store, edition and version (GameUtils.buildSettings).
/// </summary>
[System.Serializable]
public class BuildSettings
{
	public bool tankBattle;
	public bool winterEdition;
	public string gameVersion = "";

	public bool IsAmazon()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public bool IsGooglePlay()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public bool IsOuya()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public bool IsGameStick()
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}

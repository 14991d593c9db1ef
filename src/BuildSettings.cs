/// <summary>
/// The build flavour: store, edition and version (GameUtils.buildSettings). The default is the
/// plain desktop build. The platform itself is Unity's (Application.platform, isWebPlayer).
/// </summary>
[System.Serializable]
public class BuildSettings
{
	/// <summary>
	/// The store the build is sold through. None: the studio's own desktop build, the web portals
	/// and the App Store build.
	/// </summary>
	public enum Store
	{
		None = 0,
		Steam,
		GooglePlay,
		Amazon,
		Ouya,
		GameStick
	}

	public Store store = Store.None;
	public bool tankBattle;
	public bool winterEdition;
	public string gameVersion = "1.0";

	public bool IsAmazon()
	{
		return store == Store.Amazon;
	}

	public bool IsGooglePlay()
	{
		return store == Store.GooglePlay;
	}

	public bool IsOuya()
	{
		return store == Store.Ouya;
	}

	public bool IsGameStick()
	{
		return store == Store.GameStick;
	}
}

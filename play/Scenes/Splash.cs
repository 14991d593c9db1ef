using UnityEngine;

public static partial class SceneTable
{
	/// <summary>Scene 0: the splash with the publisher and studio logos, then the main menu.</summary>
	static void Splash()
	{
		GameObject ui = Obj("UI Root");
		GameObject preloader = Obj("Preloader", ui);
		UISprite publisher = Sprite(preloader, "PublisherLogo", "publisher_logo");
		UISprite studio = Sprite(preloader, "StudioLogo", "studio_logo");
		// The studio logo fades in, then out again.
		Add<TweenAlpha>(studio.gameObject, t => { t.from = 0f; t.to = 1f; t.duration = 0.5f; t.delay = 2.5f; });
		Add<TweenAlpha>(studio.gameObject, t => { t.from = 1f; t.to = 0f; t.duration = 0.5f; t.delay = 4.5f; });
		Add<Preloader>(preloader, p =>
		{
			p.minWaitTime = 3f;
			p.laodingLabel = Label(preloader, "LoadingLabel", "Loading");
			p.a10Tween = publisher;
			p.minevelTween = studio;
		});
		Popups(ui);
		// The page's message target keeps itself (and so its children) across scene loads.
		GameObject page = Obj("WebCommunication");
		Add<WebCommunication>(page);
		Profile(page);
		Levels(page);
		Add<AudioManager>(Obj("AudioManager", page));
	}
}

/*
 * Runs the vehicle selection screen. Start waits for player data to load, then spawns the selected
 * car or tank at carSpawnPoint and sends its stats, name and unlock state to GarageGUI.SP. Arrow
 * keys and swipes step the selected index with wrap-around and respawn the model. The unlock,
 * max-level and colour buttons change PlayerManager.SP data, call SaveInfo and then respawn or
 * recolour the model. The selections in place at Start are kept in static fields, which are
 * updated on purchase and used to fall back to that vehicle when leaving or when the current
 * choice is locked.
 */
using System.Collections;
using UnityEngine;

public class Garage : MonoBehaviour
{
	public Transform carSpawnPoint;
	/// <summary>
	/// Holds the one model on display, car or tank, and is destroyed before each respawn so only
	/// one model is shown at a time.
	/// </summary>
	GameObject spawnedCar;
	public AudioClip unlockSound;
	public AudioClip lvlMaxSound;
	public AudioClip notEnough;
	public AudioClip swipeSound;
	
	/// <summary>
	/// Start reads this flag once: it clears it and forces selectedCar to 29 after the original
	/// selection has been stored.
	/// </summary>
	public static bool openNewsVan;
	
	public static Garage SP = null;
	/// <summary>
	/// These are static so they outlive this Garage instance. Start sets them, each purchase
	/// replaces them, and BackToMain and CheckCanPlaySelectedCar restore from them.
	/// </summary>
	static int origSelectedCar, origSelectedTank;
	/// <summary>
	/// Set once a play request is accepted, so browsing cannot change the selection while the fader
	/// and scene load run.
	/// </summary>
	bool loadingGame;
	
	void Awake()
	{
		SP = this;
		GUIUtils.DisableLoadingWheel();
	}
	
	IEnumerator Start()
	{
		// Polls once per frame, because every read below needs the loaded player data.
		while (!PlayerManager.SP.hasLoadedInfo)
			yield return 0;
		
		// Taken before the openNewsVan override, so the selection from before the override is the
		// one restored later.
		origSelectedCar = PlayerManager.SP.selectedCar;
		origSelectedTank = PlayerManager.SP.selectedTank;
		if (openNewsVan)
		{
			openNewsVan = false;
			PlayerManager.SP.selectedCar = 29;
		}
		
		if (GameUtils.IsInTankMode())
			SpawnTank();
		else {
			SpawnCar();
		}
		
		M2HSPIL.SP.CheckShowInterstitialAd(5);
	}
	
	void Update(){
		if(Input.GetKeyDown(KeyCode.RightArrow))
			OnPress_NextCar();
		if(Input.GetKeyDown(KeyCode.LeftArrow))
			OnPress_PrevCar();
	}
	/// <summary>
	/// A right swipe steps back and a left swipe steps forward. The swipe sound plays only when
	/// enableSFX is on; arrow keys play no sound.
	/// </summary>
	void OnSwipeRight()
	{
		OnPress_PrevCar();
		if(PlayerManager.SP.enableSFX)
		audio.PlayOneShot(swipeSound);
	}
	
	void OnSwipeLeft()
	{
		OnPress_NextCar();
		if(PlayerManager.SP.enableSFX)
		audio.PlayOneShot(swipeSound);
	}
	
	void OnPress_NextCar()
	{
		if (loadingGame)
			return;
		
		if (GameUtils.IsInTankMode())
		{
			PlayerManager.SP.selectedTank ++;
			
			// Wraps past the end: with 10 tank prefabs, index 9 becomes 10 and then 0.
			if (PlayerManager.SP.selectedTank == PlayerManager.SP.tankPrefabNames.Length)
				PlayerManager.SP.selectedTank -= PlayerManager.SP.tankPrefabNames.Length;
			
			SpawnTank();
		}
		else 
		{
			PlayerManager.SP.selectedCar ++;
			
			if (PlayerManager.SP.selectedCar == PlayerManager.SP.carPrefabNames.Length )
			PlayerManager.SP.selectedCar -= PlayerManager.SP.carPrefabNames.Length;
			
			SpawnCar();
		}
	}
	
	void OnPress_PrevCar()
	{
		if (loadingGame)
			return;
		
		if (GameUtils.IsInTankMode())
		{
			PlayerManager.SP.selectedTank --;
			
			// Wraps below zero: index 0 becomes -1, then tankPrefabNames.Length - 1.
			if (PlayerManager.SP.selectedTank < 0)
				PlayerManager.SP.selectedTank += PlayerManager.SP.tankPrefabNames.Length;
			
			SpawnTank();
		}
		else 
		{
			PlayerManager.SP.selectedCar --;
			
			if (PlayerManager.SP.selectedCar < 0 )
				PlayerManager.SP.selectedCar += PlayerManager.SP.carPrefabNames.Length;
			
			SpawnCar();
		}
	}
	
	public void SpawnCar()
	{
		// Unity's Destroy takes effect at the end of the frame, so the old and new models briefly
		// exist together.
		if (spawnedCar)
			Destroy (spawnedCar);
		
		spawnedCar = GameUtils.SpawnVehicle( PlayerManager.SP.selectedCar, carSpawnPoint);
		
		CarInfo info 		= PlayerManager.SP.GetCarInfo();
		// Each stat level comes from its own XP counter, using the shared per-level XP constants
		// from PlayerManager.
		int level_topSpeed 	= GameUtils.GetLevelFromCounter( info.topSpeedCounter, 	PlayerManager.XPPerLevel, PlayerManager.XPMultiplyPerLevel);
		int level_accel 	= GameUtils.GetLevelFromCounter( info.accelCounter, 	PlayerManager.XPPerLevel, PlayerManager.XPMultiplyPerLevel);
		int level_boost 	= GameUtils.GetLevelFromCounter( info.boostCounter, 	PlayerManager.XPPerLevel, PlayerManager.XPMultiplyPerLevel);
		int level_handling  = GameUtils.GetLevelFromCounter( info.handlingCounter,	PlayerManager.XPPerLevel, PlayerManager.XPMultiplyPerLevel);
		
		float carLevel = GameUtils.GetCarLevel();
		GarageGUI.SP.SetCarStats( carLevel, level_topSpeed, level_accel, level_boost, level_handling);
		// The mass is read from the spawned model, so every car prefab needs a
		// VehicleStatsModifier component.
		GarageGUI.SP.SetBaseStats (spawnedCar.GetComponent<VehicleStatsModifier>().baseVehicleMass);
		
		string name = GameUtils.GetVehicleName( PlayerManager.SP.selectedCar );
		// The display number is 1-based: index 0 is shown as "1. " followed by the name.
		GarageGUI.SP.SetVehicleName( ( PlayerManager.SP.selectedCar + 1 ) + ". " + name );
		GarageGUI.SP.SetUnlockInfo( info );

		// A locked car is shown as a black silhouette. Reading ren.materials gives per-renderer
		// material instances, so the prefab's shared materials stay unchanged.
		if (!info.unlocked)
		{
			foreach( Renderer ren in spawnedCar.GetComponentsInChildren<Renderer>())
			{
				foreach( Material mat in ren.materials)
				{
					mat.color = Color.black;
					mat.shader = Shader.Find("Diffuse");
				}
			}
		}
	}
	
	public void SpawnTank()
	{	
		if (spawnedCar)
			Destroy (spawnedCar);
		
		spawnedCar = GameUtils.SpawnVehicle( PlayerManager.SP.selectedTank, carSpawnPoint);
		
		// Tank unlock data is built fresh on each spawn. Only canBePurchased, unlocked and cost
		// are filled in for SetUnlockInfo.
		CarInfo info = new CarInfo();
		info.canBePurchased = true;
		
		info.unlocked = PlayerManager.SP.tankUnlocked[PlayerManager.SP.selectedTank];
		
		info.cost = PlayerManager.SP.tankCost;
		
		// Stats come straight from the model's components, so tank prefabs need both
		// TankStatsModifier and VehicleStatsModifier.
		int tankmass = spawnedCar.GetComponent<TankStatsModifier> ().tankMass;
		int firerate = spawnedCar.GetComponent<TankStatsModifier> ().fireRate;
		int firepower = spawnedCar.GetComponent<TankStatsModifier> ().firePower;
		
		int topspeed = (int)spawnedCar.GetComponent<VehicleStatsModifier> ().topspeed;
		int acceleration = (int)spawnedCar.GetComponent<VehicleStatsModifier> ().acceleration;
		int boost = (int)spawnedCar.GetComponent<VehicleStatsModifier> ().boost;
		int handling = (int)spawnedCar.GetComponent<VehicleStatsModifier> ().handling;
		
		// The kill and death arrays share the selectedTank index with tankUnlocked.
		int kills = PlayerManager.SP.tankKills [PlayerManager.SP.selectedTank];
		int deaths = PlayerManager.SP.tankDeaths [PlayerManager.SP.selectedTank];
	
		GarageGUI.SP.SetTankStats( tankmass, firerate, firepower, topspeed, acceleration, boost, handling, kills, deaths);
		
		string name = GameUtils.GetTankName ( PlayerManager.SP.selectedTank);
		GarageGUI.SP.SetVehicleName( ( PlayerManager.SP.selectedTank + 1 ) + ". " + name );
		GarageGUI.SP.SetUnlockInfo( info );
		
		if (!info.unlocked)
		{
			foreach( Renderer ren in spawnedCar.GetComponentsInChildren<Renderer>())
			{
				// Renderers with a Wheel component keep their normal look on a locked tank.
				if ( !ren.GetComponent<Wheel>() )
				{
					foreach( Material mat in ren.materials)
					{
						mat.color = Color.black;
						mat.shader = Shader.Find("Diffuse");
					}
				}
			}
		}
	}
	
	void OnPress_BackToMain()
	{
		// This only shows the fader; the scene load itself happens in BackToMain.
		GarageGUI.SP.fadeOutBack.gameObject.SetActive( true );
	}
	
	void BackToMain()
	{
		// Drops any car browsed to on this screen, so the game returns with the snapshot car.
		PlayerManager.SP.selectedCar = origSelectedCar;
		PlayerManager.SP.SaveInfo();
		
		GUIUtils.EnableLoadingWheel();
		
		// Tank mode returns to scene 1; otherwise the game returns to GameUtils.lastLevelLoaded.
		if (GameUtils.IsInTankMode())
			Application.LoadLevel(1);
		else
			Application.LoadLevel( GameUtils.lastLevelLoaded );
	}
	
	void OnPress_SelectCar()
	{
		if (!GameUtils.IsInTankMode())
		{
			// A car is accepted only if it is unlocked and the player level is at least
			// levelNeeded; otherwise the press does nothing. Tank mode accepts the press without
			// these checks.
			if( PlayerManager.SP.GetCarInfo().unlocked && PlayerManager.SP.GetPlayerLevel() >= PlayerManager.SP.GetCarInfo().levelNeeded)
			{
				Tutorial.NextTut();
				
				// If the first advance lands on GarageBought, the tutorial advances a second time,
				// past that step.
				if (Tutorial.state == TutorialState.GarageBought)
					Tutorial.NextTut();
				
				loadingGame = true;
				
				GarageGUI.SP.fadeOutPlay.gameObject.SetActive(true);
			}
		}
		else
		{
			loadingGame = true;
			GarageGUI.SP.playFader.gameObject.SetActive(true);	
		}
	}
	
	void PlayLevel()
	{
		Debug.Log ( "PlayLevel " );

		// Always loads build index 8, through the int overload of DoPlayLevel.
		int level = 8;
		StartCoroutine( DoPlayLevel( level ) );
	}

	IEnumerator DoPlayLevel( string level )
	{			
		MINEVELAnalyticsLayer.TrackEvent ("game.level.started", "levelnumber", level + string.Empty);
		
		while ( !Application.CanStreamedLevelBeLoaded( level) )
			yield return 0;
		
		GUIUtils.EnableLoadingWheel();
		Application.LoadLevel( level );
	}
	
	IEnumerator DoPlayLevel( int l )
	{
		// The analytics event is sent before waiting. The loop checks each frame until the scene
		// can be loaded, then shows the loading wheel and loads it.
		MINEVELAnalyticsLayer.TrackEvent ("game.level.started", "levelnumber", l + string.Empty);
		
		while ( !Application.CanStreamedLevelBeLoaded( l) )
			yield return 0;
		
		GUIUtils.EnableLoadingWheel();
		Application.LoadLevel(l);
	}
	
	/// <summary>
	/// Each of these three handlers opens a fixed store page through GameUtils.OpenURL.
	/// </summary>
	void OnPress_Amazon() { GameUtils.OpenURL ("http://www.amazon.com/gp/mas/dl/android?p=com.selrinex.a10.amazon.crashdrive2");}
	void OnPress_Google() { GameUtils.OpenURL ("https://play.google.com/store/apps/details?id=com.selrinex.a10.google.crashdrive2"); }
	void OnPress_iPhone() { GameUtils.OpenURL ("https://itunes.apple.com/us/app/crash-drive-3d-2/id728452378?ls=1&mt=8"); }
	
	void OnPress_Color1()
	{
		PlayerManager.SP.color1 ++;
		// The modulo wraps the colour index: with 8 colours, 7 becomes 8 and then 0.
		PlayerManager.SP.color1 %= PlayerManager.SP.allColors.Length;
		PlayerManager.SP.SaveInfo();
		
		GarageGUI.SP.UpdateColors();
		
		// The GUI swatches always refresh. The model is recoloured only if it has a VehicleColor
		// component.
		if (spawnedCar && spawnedCar.GetComponent<VehicleColor>())
			spawnedCar.GetComponent<VehicleColor>().UpdateColors();
	}
	
	void OnPress_Color2()
	{
		PlayerManager.SP.color2 ++;
		PlayerManager.SP.color2 %= PlayerManager.SP.allColors.Length;
		PlayerManager.SP.SaveInfo();
		
		GarageGUI.SP.UpdateColors();
		
		if (spawnedCar && spawnedCar.GetComponent<VehicleColor>())
			spawnedCar.GetComponent<VehicleColor>().UpdateColors();
	}
	
	void OnPress_Camo()
	{
		PlayerManager.SP.camo ++;
		PlayerManager.SP.camo %= PlayerManager.SP.allCamo.Length;
		PlayerManager.SP.SaveInfo();
		
		GarageGUI.SP.UpdateColors();
		
		if (spawnedCar && spawnedCar.GetComponent<VehicleColor>())
			spawnedCar.GetComponent<VehicleColor>().UpdateColors();
	}
	
	void SelectCar()
	{
		PlayerManager.SP.SaveInfo();
		
		GUIUtils.EnableLoadingWheel();
		Application.LoadLevel(GameUtils.lastLevelLoaded);
	}
	
	/// <summary>
	/// This static method uses the snapshots from the last Garage Start or purchase. If the current
	/// car or tank is locked, the selection reverts to the snapshot.
	/// </summary>
	public static void CheckCanPlaySelectedCar()
	{
		if (!GameUtils.IsInTankMode())
		{
			CarInfo info = PlayerManager.SP.GetCarInfo();
			if (!info.unlocked)
				PlayerManager.SP.selectedCar = origSelectedCar;
		}
		else
		{
			bool tankUnlocked = PlayerManager.SP.tankUnlocked[ PlayerManager.SP.selectedTank] ;
			
			if (!tankUnlocked)
				PlayerManager.SP.selectedTank = origSelectedTank;
		}
	}
	
	void OnPress_Unlock()
	{
		if (!GameUtils.IsInTankMode())
		{
			// The tutorial advances before the affordability check, so it moves on even if the
			// purchase then fails.
			if (Tutorial.state == TutorialState.Garage)
				Tutorial.NextTut();
			
			CarInfo info = PlayerManager.SP.GetCarInfo();
			// A purchase needs the car to be locked and its cost at or below the player's cash. An
			// already unlocked car also takes the else branch, playing notEnough and opening the
			// shop.
			if (!info.unlocked && info.cost <= PlayerManager.SP.GetCash())
			{
				MINEVELAnalyticsLayer.TrackEvent( "game.boughtcar", "carID", PlayerManager.SP.selectedCar + string.Empty);
				
				// The bought car becomes the fallback selection.
				origSelectedCar = PlayerManager.SP.selectedCar;
				
				PlayerManager.SP.GiveCash( -info.cost);
				
				info.unlocked = true;
				
				
				PlayerManager.SP.SaveInfo();
				// Respawning after unlocking skips the black silhouette path and updates the GUI
				// unlock state.
				SpawnCar();
				 
				GarageGUI.SP.UpdateCash();
				
				Achievements.SP.CheckUnlockedCars();
				
				if (PlayerManager.SP.enableSFX)
					audio.PlayOneShot(unlockSound);
				
				// When a joystick is present, UI focus moves to the select button.
				if (GameUtils.HasJoystick())
					UICamera.selectedObject = GarageGUI.SP.tutSelectbutton;
			}
			else
			{
				if (PlayerManager.SP.enableSFX)
					audio.PlayOneShot(notEnough);
				
				ShopGUI.SP.OpenShopWindow();
			}
		}
		else
		{
			// Tanks are charged this fixed amount here.
			int tankPrice = 25000;
			
			bool tankUnlocked = PlayerManager.SP.tankUnlocked[ PlayerManager.SP.selectedTank];
			if (!tankUnlocked && tankPrice <= PlayerManager.SP.GetCash())
			{
				MINEVELAnalyticsLayer.TrackEvent( "game.boughtcar", "tankID", PlayerManager.SP.selectedTank + string.Empty);
				
				PlayerManager.SP.GiveCash( -tankPrice);
				// The bought tank becomes the fallback tank selection.
				origSelectedTank = PlayerManager.SP.selectedTank;
				PlayerManager.SP.tankUnlocked[ PlayerManager.SP.selectedTank] = true;
				PlayerManager.SP.SaveInfo();
				SpawnTank();
				
				GarageGUI.SP.UpdateCash();
				
				if (GameUtils.HasJoystick())
					UICamera.selectedObject = GarageGUI.SP.tutSelectbutton;
				
				if (PlayerManager.SP.enableSFX)
					audio.PlayOneShot(unlockSound);
			}
			else 
			{
				if (PlayerManager.SP.enableSFX)
					audio.PlayOneShot(notEnough);
				ShopGUI.SP.OpenShopWindow();
			}
		}
	}
	
	void OnPress_Shop()
	{
		Debug.Log ( Application.levelCount );
		ShopGUI.SP.OpenShopWindow();
	}
	
	void OnPress_MaxCar()
	{	
		CarInfo info = PlayerManager.SP.GetCarInfo();
		// A strict greater-than check, so cash exactly equal to the cost is enough.
		if ( info.buyMaxLevelCost  > PlayerManager.SP.GetCash())
		{
			if (PlayerManager.SP.enableSFX)
				audio.PlayOneShot(notEnough);
			ShopGUI.SP.OpenShopWindow();
		}
		else
		{
			if (PlayerManager.SP.enableSFX)
				audio.PlayOneShot(lvlMaxSound);
			
			MINEVELAnalyticsLayer.TrackEvent( "game.maxxedcar", "carID", PlayerManager.SP.selectedCar + string.Empty);
			
			PlayerManager.SP.GiveCash( -info.buyMaxLevelCost);
			
			GarageGUI.SP.UpdateCash();
			// Setting all four counters to the max-level XP makes SpawnCar's GetLevelFromCounter
			// calls report the top level.
			info.handlingCounter 	= GameUtils.GetXPForMaxLevel();
			info.boostCounter 	 	= GameUtils.GetXPForMaxLevel();
			info.accelCounter 		= GameUtils.GetXPForMaxLevel();
			info.topSpeedCounter	= GameUtils.GetXPForMaxLevel();
			
			Achievements.SP.CheckMaxedOutCars();
			PlayerManager.SP.SaveInfo();
			SpawnCar();
			
			if (GameUtils.HasJoystick())
				UICamera.selectedObject = GarageGUI.SP.tutSelectbutton;
		}
	}

	void OnPress_ShareFacebook()
	{	
		// Sharing is handled entirely by SocialManager.SP.
		SocialManager.SP.DoFacebookShare();
	}
	
	void OnPress_ShareTwitter()
	{
		SocialManager.SP.DoTwitterShare();
	}
}

/*
 * Paints every child material that uses the Custom/Tank shader with two colors and a camo texture
 * taken from the PlayerManager palettes. It runs at start and again when the owning network
 * player's properties change. In level 8, AI vehicles get random picks and remote humans use
 * indices from the owner's properties. A string built from the picks skips repainting when nothing
 * has changed.
 */
using UnityEngine;

public class VehicleColor : Photon.MonoBehaviour {	

	string lastColorHash = string.Empty;
	
	void Start () {
		UpdateColors();
	}
	
	void OnPhotonPlayerPropertiesChanged(PhotonPlayer player){
		if(photonView != null && photonView.owner != null && photonView.owner == player){
			UpdateColors();
		}
	}
	
	public void UpdateColors () {
		// Without a photonView the vehicle counts as local, so it never takes the properties
		// branch below.
		bool isRemote = photonView == null? false : !photonView.isMine; //Networked players need color override from player settings
		
		Color colorOne = PlayerManager.SP.allColors[PlayerManager.SP.color1];
		Color colorTwo = PlayerManager.SP.allColors[PlayerManager.SP.color2];
		Texture camoTexture = PlayerManager.SP.allCamo[PlayerManager.SP.camo];
		
		if(Application.loadedLevel == 8){
			if(GetComponent<AIPlayer>() != null){
				colorOne = PlayerManager.SP.allColors[Random.Range(0,PlayerManager.SP.allColors.Length)];
				colorTwo = PlayerManager.SP.allColors[Random.Range(0,PlayerManager.SP.allColors.Length)];
				camoTexture = PlayerManager.SP.allCamo[Random.Range(0,PlayerManager.SP.allCamo.Length)];
			}
		
			if(GetComponent<AIPlayer>() == null && isRemote && photonView.owner != null){
				PhotonPlayer pPlayer = photonView.owner;
				if(pPlayer.customProperties.ContainsKey("col1")){
					int color1 = (int) pPlayer.customProperties["col1"];
					// Only the upper bound is checked, so an index past the palette keeps the
					// local choice.
					if(PlayerManager.SP.allColors.Length > color1){
						colorOne = PlayerManager.SP.allColors[color1];
					}
					int color2 = (int) pPlayer.customProperties["col2"];
					if(PlayerManager.SP.allColors.Length > color2){
						colorTwo = PlayerManager.SP.allColors[color2];
					}
					
					int camo = (int) pPlayer.customProperties["camo"];
					if(PlayerManager.SP.allCamo.Length > camo){
						camoTexture = PlayerManager.SP.allCamo[camo];
					}
				}else{
					// A remote owner without col1 leaves the materials untouched until a later
					// properties change calls this again.
					return;
				}
			}
		}
		
		//Performance FIX:
		//Cache color and texture hash to prevent material changes
		//each time an update is requested.. eg. each photon message receive
		
		string colorHash = colorOne.ToString() + string.Empty + colorTwo.ToString() + string.Empty + camoTexture.ToString();
		if(colorHash == lastColorHash){
			return;
		}else{
			lastColorHash = colorHash;
		}
		
		foreach(Renderer render in GetComponentsInChildren<Renderer>()){
			foreach(Material mat in render.materials){
				if( mat.shader.name == "Custom/Tank"){
					mat.SetColor("_Color", colorOne);
					mat.SetColor("_SecondColor", colorTwo);
					mat.SetTexture("_ColorMap", camoTexture);
				}
			}
		}
	}
}

/*
 * Drives a collectible pickup that drops onto the ground found by a downward raycast, using its
 * own gravity, and bounces until it is slow. While idle it spins, but only on devices that are
 * neither low-end nor Android. Any vehicle touching it destroys it. Awake captures the base scale
 * and the model child before SetCoinType sets size and colors. Only the local player's pickup
 * plays a sound and reports the coin type to the collect event.
 */
using UnityEngine;

public class Coin : Photon.MonoBehaviour {
	private CoinType coinType;
	public Texture[] coinTextures;
	
	private Transform model;
	
	private bool falling = true;
	private float fallingVelocity = 0.0f;
	private float groundHeight;
	
	private float baseScale;
	
	void Awake() {
		// Captured once so that later type changes scale from the original size rather than
		// compounding.
		baseScale = this.transform.localScale.x;
		
		model = this.transform.GetChild(0);
		
		model.Rotate(0, Random.Range(0, 360), 0);
	}
	
	void Start() {
		RaycastHit hit;
		
		// If the raycast misses, groundHeight stays 0 before the half-height offset is added.
		if (Physics.Raycast(this.transform.position, Vector3.down, out hit)) {
			groundHeight = hit.point.y;	
		}
		
		// Raises the rest height by the model's half height so the coin sits on the ground rather
		// than in it.
		groundHeight += model.renderer.bounds.extents.y;
	}
	
	public void SetCoinType(CoinType type) {
		coinType = type;
		
		// Random gives yellow 75%, blue 0.25*0.75 = 18.75% and red 0.25*0.25 = 6.25%.
		if (coinType == CoinType.Random) {
			coinType = CoinType.Yellow;

			if (Random.value < 0.25f) {
				if (Random.value < 0.25f) {
					coinType = CoinType.Red;
				}
				else {
					coinType = CoinType.Blue;
				}
			}
		}

		if (coinType == CoinType.Blue) {
			this.transform.localScale = Vector3.one * baseScale * 1.25f;
		}
		else if (coinType == CoinType.Red) {
			this.transform.localScale = Vector3.one * baseScale * 1.75f;
		}
		else {
			this.transform.localScale = Vector3.one * baseScale;
		}
		
		SetMaterial();
	}
	
	private void SetMaterial() {
		if (coinType == CoinType.Red) {
			model.renderer.materials[ 0 ].color = Color.red;
			model.renderer.materials[ 1 ].mainTexture = coinTextures[ 2 ];
		}
		else if (coinType == CoinType.Blue) {
			model.renderer.materials[ 0 ].color = Color.blue;
			model.renderer.materials[ 1 ].mainTexture = coinTextures[ 1 ]; 
		}
		else {
			model.renderer.materials[ 0 ].color = new Color(1.0f, 0.957f, 0.207f);
			model.renderer.materials[ 1 ].mainTexture = coinTextures[ 0 ];
		}
	}
	
	void FixedUpdate() {
		if (!GameUtils.IsLowEndDevice() && Application.platform != RuntimePlatform.Android) {
			if (coinType == CoinType.Yellow) {
				model.Rotate(0, 7.5f, 0);
			}
			else if (coinType == CoinType.Blue) {
				model.Rotate(0, 5.0f, 0);
			}
			else if (coinType == CoinType.Red) {
				model.Rotate(0, 2.5f, 0);
			}
		}
		
		if (falling) {
			// Accelerates at 70 units/s² with 10%/s drag; e.g. at a 0.02 s step the first step
			// adds 1.4.
			fallingVelocity += 70.0f * Time.fixedDeltaTime;
			fallingVelocity -= fallingVelocity * 0.1f * Time.fixedDeltaTime;
			
			this.transform.position += Vector3.down * fallingVelocity * Time.fixedDeltaTime;
			
			if (this.transform.position.y < groundHeight) {
				this.transform.position = new Vector3(this.transform.position.x, groundHeight, this.transform.position.z);
				
				// Reverses and keeps 40% of the speed as a bounce: hitting at 60 gives -24 and
				// bounces again, while hitting at 45 gives -18 and stops. Low-end devices stop on
				// the first impact.
				fallingVelocity = -fallingVelocity * 0.4f;
				
				if (GameUtils.IsLowEndDevice() || Mathf.Abs(fallingVelocity) < 20) {
					falling = false;
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider collider) {
		if (collider.gameObject.GetComponent<VehiclePhysics>()) {
			// Any vehicle collects the coin; the sound and the report run only for the local
			// player.
			RemoveMe();

			if (collider.gameObject == GameManager.SP.GetPlayer()) {
				AudioManager.SP.PlaySound("coin-pickup");
				
				if (GameManager.SP.GetComponent<Event_Collect>()) {
					GameManager.SP.GetComponent<Event_Collect>().GrabCoin(coinType);
				}
			}
		}
	}
	
	private void RemoveMe() {
		EffectsManager.SP.SpawnEffect("Coingrab", this.transform.position);
		Destroy(this.gameObject);
	}
}

/*
 * Turns a scenery prop into a one-shot breakable: outside a game it loses its rigidbody and
 * script, and in a game it sleeps until its first collision. That collision flings it, plays an
 * effect and a sound at the contact point, and destroys it four seconds later.
 */
using UnityEngine;
using System.Collections;

public class Cactus : MonoBehaviour {
	private bool firstCollision = true;
	
	void Awake() {
		if (!GameUtils.AreWeInGame()) {
			Destroy(rigidbody);
			this.enabled = false;
		}
		else {
			rigidbody.Sleep();
		}
		
		MeshRenderer r = GetComponentInChildren<MeshRenderer>();
		r.castShadows = true;
	}
	
	void OnCollisionEnter(Collision collision) {
		if (firstCollision && this.enabled) {
			firstCollision = false;
			rigidbody.useGravity = true;
			
			// E.g. velocity (1, 2, 1) becomes (5, 20, 5).
			rigidbody.velocity = new Vector3(rigidbody.velocity.x * 5.0f, rigidbody.velocity.y * 10.0f, rigidbody.velocity.z * 5.0f);
			
			EffectsManager.SP.SpawnEffect("VehicleCollision", collision.contacts[0].point + Vector3.up * 0.75f);
			AudioManager.SP.PlaySound("car-colission-0" + Random.Range(1, 4), null, false, Random.Range(0.1f, 0.5f)).transform.position = collision.contacts[0].point;
			StartCoroutine(DestroyMe());
		}
	}
	
	IEnumerator DestroyMe() {
		yield return new WaitForSeconds(4.0f);
		Destroy(this.gameObject);
	}
}

/*
 * Respawns any vehicle that enters this trigger. For the local player it also notifies the crown
 * event, checks an achievement and ends any stunt sequence, resetting the multiplier to 1. A
 * vehicle passing the second IsLocalPlayer check is respawned by passing its own object instead of
 * null.
 */
using UnityEngine;

public class DeathZone : MonoBehaviour {
	void OnTriggerEnter(Collider collider) {
		if (collider.gameObject.GetComponent<VehiclePhysics>()) {
			PhotonView pv = collider.gameObject.GetComponent<PhotonView>();
			
			if (GameUtils.IsLocalPlayer(pv)) {
				GameManager.SP.SendMessage("VehicleDeath", collider.gameObject, SendMessageOptions.DontRequireReceiver);
				GameManager.SP.Rerespawnvehicle(null);

				if (EventManager.SP.GetComponent<Event_KingOfTheCrown>()) {
					EventManager.SP.GetComponent<Event_KingOfTheCrown>().WeGotRespawned();
				}
				
				Achievements.SP.CheckAchievement(Achievement.LEFT_LEVEL, true);
				
				VehicleStunting s = GameManager.SP.GetPlayer().GetComponent<VehicleStunting>();
				
				if (s != null) {
					s.EndSequence();
					s.isStunting = false;
					s.trickMultiplier = 1;
				}
			}
			else if (GameUtils.IsLocalPlayer(pv, true)) {
				GameManager.SP.SendMessage("VehicleDeath", collider.gameObject, SendMessageOptions.DontRequireReceiver);
				GameManager.SP.Rerespawnvehicle(collider.gameObject);
			}
		}
	}
}

/*
 * Awards stunt points when the player's vehicle passes through a gap volume while airborne, or on
 * the ground if allowed. A gap with a startingPoint scores only if the vehicle is still listed in
 * that start trigger, which keeps vehicles until they land or leave it, so the jump must chain
 * both volumes. triggerList holds vehicles already counted. FixedUpdate removes landed vehicles
 * and adds those that were grounded here and took off within a second.
 */
using UnityEngine;
using System.Collections.Generic;

public class GapTrigger : MonoBehaviour {
	public string gapName = "";
	public int gapPoints = 0;
	public bool canBeTriggeredOnGround = false;
	public GapTrigger startingPoint = null;
	
	List<GameObject> triggerList = new List<GameObject>();
	Dictionary<GameObject, float> aboutToTakeOff = new Dictionary<GameObject, float>();
	
	private float lastTime = -1.0f;
	/// <summary>
	/// Seconds during which a repeat hit earns a quarter of the points.
	/// </summary>
	private int timeBetween = 30;
	
	void Start() {
		SetGapColor(LevelManager.SP.IsGapHit(this) ? LevelManager.SP.gapDoneColor : LevelManager.SP.gapTodoColor);
	}
	
	void OnTriggerEnter(Collider collider) {
		if (collider.gameObject == GameManager.SP.GetPlayer()) {
			if (GameManager.SP.GetComponent<Event_FindTheGap>()) {
				GameManager.SP.GetComponent<Event_FindTheGap>().GapHit(this);
			}
		}
	}
	
	void OnTriggerStay(Collider collider) {
		if (collider.gameObject == GameManager.SP.GetPlayer()) {
			if (collider.GetComponent<VehicleStunting>()) {
				if (!triggerList.Contains(collider.gameObject)) {
					if (!collider.GetComponent<VehiclePhysics>().chassis.onGround || canBeTriggeredOnGround) {
						triggerList.Add(collider.gameObject);
						
						int tempPoints = gapPoints;
						
						// E.g. 100 points hit again 10 s after the last scoring gives (int)25.
						if (lastTime > 0 && lastTime > Time.time - timeBetween) {
							tempPoints = (int)(tempPoints * 0.25f);
						}
					
						if (startingPoint) {
							if (startingPoint.triggerList.Contains(collider.gameObject)) {
								lastTime = Time.time;
								collider.GetComponent<VehicleStunting>().TriggerGap(gapName, tempPoints);
								LevelManager.SP.HitGap(this);
							}	
						}
						else {
							if (gapName != "" && gapPoints != 0) {
								lastTime = Time.time;
								collider.GetComponent<VehicleStunting>().TriggerGap(gapName, tempPoints);
								LevelManager.SP.HitGap(this);
							}
						}
					}
					else {
						// Grounded vehicles are remembered with a timestamp so that a take-off
						// soon after can still count.
						if (!aboutToTakeOff.ContainsKey(collider.gameObject)) {
							aboutToTakeOff.Add(collider.gameObject, Time.time);
						}
						else {
							aboutToTakeOff[collider.gameObject] = Time.time;
						}
					}
				}
			}
		}
	}
	
	void FixedUpdate() {
		if (!canBeTriggeredOnGround) {
			for (var i = triggerList.Count - 1; i >= 0; i--) {
				if (triggerList[i].GetComponent<VehiclePhysics>().chassis.onGround) {
					triggerList.Remove(triggerList[i]);
				}
			}
			
			// At most one pending vehicle is handled per step, and the loop breaks right after
			// removing it from the dictionary. It counts only if it was on the ground here within the last second.
			foreach (var kv in aboutToTakeOff) {
				if (!kv.Key.GetComponent<VehiclePhysics>().chassis.onGround) {
					if (kv.Value > Time.time - 1) triggerList.Add(kv.Key);
					aboutToTakeOff.Remove(kv.Key);
					break;
				}
			}
		
		}
	}
	
	void OnTriggerExit(Collider collider) {
		// Leaving the volume forgets the vehicle, so a later pass can score again.
		triggerList.Remove(collider.gameObject);
	}
	
	public void SetGapColor(Color col) {
		gameObject.GetComponentInChildren<Renderer>().material.color = col;
		gameObject.GetComponentInChildren<Renderer>().material.SetColor("_Emission", col);
	}
}

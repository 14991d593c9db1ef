/*
 * Trigger that passes its gap name and points to the local player's stunting component on entry,
 * only when a name and nonzero points are both set, subject to a per-trigger cooldown.
 */
using UnityEngine;

public class SimpleGapTrigger : MonoBehaviour
{	
	public int gapPoints = 0;
	public string gapName = string.Empty;

    float lastHitTime = -1;
    int timeBetween = 15;
	
	void OnTriggerEnter(Collider collider)
    {
		if (collider.gameObject == GameManager.SP.GetPlayer())
        {
			// Each gap scores at most once per 15 seconds; -1 means never hit.
			if(lastHitTime >= 0 && lastHitTime > Time.time - timeBetween) { return; }
            if (gapName != string.Empty && gapPoints != 0)
            {
                lastHitTime = Time.time;
                collider.GetComponent<VehicleStunting>().TriggerGap(gapName, gapPoints);
            }
		}
	}
}

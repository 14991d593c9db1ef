/*
 * Spawn slot that marks itself occupied while anything stays inside its 5×5×7 trigger box, which
 * Start adds.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour {

    [System.NonSerialized]
	public bool isOccupied = false;
	public int spawnPointArea = 0;
	
	void Start()
    {
		BoxCollider col = gameObject.AddComponent<BoxCollider>();
		col.isTrigger = true;
		col.size = new Vector3(5f, 5f, 7f);
	}
	
	void OnDrawGizmos()
    {
		Gizmos.color = Color.green;
		if(isOccupied)
			Gizmos.color = Color.red;
		Gizmos.matrix = transform.localToWorldMatrix;
		
		Gizmos.DrawWireCube(Vector3.zero, new Vector3(5f, 5f, 7f));
		Gizmos.DrawLine(Vector3.zero, Vector3.forward * 7f);
		
		Gizmos.DrawLine(Vector3.forward * 7f, Vector3.forward * 6f + Vector3.right * 1f);
		Gizmos.DrawLine(Vector3.forward * 7f, Vector3.forward * 6f + Vector3.left * 1f);
	}
	
	void FixedUpdate()
    {
		// Cleared every physics step and set again by OnTriggerStay, which runs after FixedUpdate,
		// so the flag reflects the latest step.
		isOccupied = false;
	}
	
	void OnTriggerStay(Collider collider)
    {
		isOccupied = true;
	}
}

/*
 * Checkpoint in a race loop linked through nextCheckpoint; Start fills in each next checkpoint's
 * prevCheckpoint so the chain can be walked both ways. When the local player enters, it reports to
 * the Event_Race component on GameManager, if one is present. SetColor shows or hides its
 * renderer, and SetAllColors applies a color along the chain until the checkpoint marked first.
 */
using UnityEngine;

public class RaceCheckpoint : MonoBehaviour {
	
	public bool firstCheckpoint = false;
	public RaceCheckpoint nextCheckpoint;
	[System.NonSerialized]
	public RaceCheckpoint prevCheckpoint;
	
	public Renderer ren;
	
	void Start()
	{
		SetColor(-1);
		// Needs nextCheckpoint set; prevCheckpoint is not serialized and exists only once built
		// here at runtime.
		nextCheckpoint.prevCheckpoint = this;
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
		if(firstCheckpoint)
			Gizmos.color = Color.green;
		
		if(GetComponent<BoxCollider>())
		{
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.DrawWireCube(GetComponent<BoxCollider>().center, GetComponent<BoxCollider>().size);
		}
		
		if(nextCheckpoint != null)
		{
			Gizmos.color = Color.white;
			Gizmos.matrix = Matrix4x4.identity;
			Gizmos.DrawLine(transform.position, nextCheckpoint.transform.position);
			// The two rays lean back toward this checkpoint, forming an arrowhead at the midpoint
			// that points at nextCheckpoint; each is 2·√2, about 2.83, long.
			Vector3 nextToThis = transform.position - nextCheckpoint.transform.position;
			Vector3 forward = nextToThis.normalized;
			Vector3 right = Vector3.Cross(nextToThis, Vector3.up).normalized;
			Vector3 center = nextCheckpoint.transform.position + nextToThis * 0.5f;
			Gizmos.DrawRay(center, (forward + right) * 2f);
			Gizmos.DrawRay(center, (forward - right) * 2f);
		}
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if(collider.gameObject == GameManager.SP.GetPlayer() && GameManager.SP.GetComponent<Event_Race>())
		{
			GameManager.SP.GetComponent<Event_Race>().CheckpointEnter(this);
		}
	}

	public void SetColor(int color)
	{
		//0 is normal
		//1 is green
		//2 is red
		
		//-1 is off
		
		if(color == -1)
			ren.enabled = false;
		else
			ren.enabled = true;
		
		// Values other than -1, 0, 1 and 2 show the renderer with its current color.
		if(color == 0)
		{
			ren.material.color = Color.gray;
			ren.material.SetColor("_Emission", Color.gray);
		}
		else if(color == 1)
		{
			ren.material.color = Color.green;
			ren.material.SetColor("_Emission", Color.green);
		}
		else if(color == 2)
		{
			ren.material.color = Color.red;
			ren.material.SetColor("_Emission", Color.red);
		}
	}
	
	public void SetAllColors(int color)
	{
		SetColor(color);
		// Stops at the checkpoint marked first or a null link, so calling it on the first
		// checkpoint colors the whole loop once.
		if(nextCheckpoint && !nextCheckpoint.firstCheckpoint)
			nextCheckpoint.SetAllColors(color);
	}
}

using UnityEngine;

public class Event_Race : BaseEvent
{
	public override void EventStart()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public override void EventFixedUpdate()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public override void EventUpdate()
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public override void EventEnd(PhotonPlayer winner)
	{
		throw new System.NotImplementedException(); // SKELETON
	}

	public void CheckpointEnter(RaceCheckpoint checkpoint)
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}

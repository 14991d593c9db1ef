using UnityEngine;

public class Event_FindTheGap : BaseEvent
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

	public void GapHit(GapTrigger gap)
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}

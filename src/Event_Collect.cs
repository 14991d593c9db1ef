using UnityEngine;

public class Event_Collect : BaseEvent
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

	public void GrabCoin(CoinType type)
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}

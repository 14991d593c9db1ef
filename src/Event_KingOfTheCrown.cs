using UnityEngine;

public class Event_KingOfTheCrown : BaseEvent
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

	/// <summary>
	/// The local player fell out of the level and was respawned (DeathZone).
	/// </summary>
	public void WeGotRespawned()
	{
		throw new System.NotImplementedException(); // SKELETON
	}
}

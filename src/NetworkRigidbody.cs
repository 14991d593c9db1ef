using UnityEngine;

/// <summary>
/// A vehicle's body sync over Photon: the owner sends its position, rotation and velocity to the
/// others in the room ten times a second; their copy of the vehicle (which waits at y -1000 until
/// then) jumps there at the first state and is then pulled towards each state, moving on with its
/// velocity in between. ShadyDealerStart removes it from the dealer's car.
/// </summary>
public class NetworkRigidbody : Photon.MonoBehaviour
{
	public float sendInterval = 0.1f;
	public float smoothing = 10; //How fast a remote copy closes in on the received state, per second

	float nextSendTime;
	bool received;
	Vector3 netPosition;
	Quaternion netRotation;
	Vector3 netVelocity;

	void FixedUpdate()
	{
		if (photonView.isMine)
		{
			// Alone, offline or before the car has its view ID, there is nobody to tell.
			if (PhotonNetwork.room == null || PhotonNetwork.room.playerCount < 2 || photonView.viewID < 1 || Time.time < nextSendTime)
				return;
			nextSendTime = Time.time + sendInterval;
			photonView.RPC("SetBodyState", PhotonTargets.Others, transform.position, transform.rotation, rigidbody.velocity);
		}
		else if (received)
		{
			netPosition += netVelocity * Time.fixedDeltaTime;
			rigidbody.velocity = netVelocity;
			transform.position = Vector3.Lerp(transform.position, netPosition, smoothing * Time.fixedDeltaTime);
			transform.rotation = Quaternion.Slerp(transform.rotation, netRotation, smoothing * Time.fixedDeltaTime);
		}
	}

	[RPC]
	void SetBodyState(Vector3 position, Quaternion rotation, Vector3 velocity, PhotonMessageInfo info)
	{
		// The state is as old as the message: carry it on by its velocity.
		netPosition = position + velocity * (float)(PhotonNetwork.time - info.timestamp);
		netRotation = rotation;
		netVelocity = velocity;
		if (!received)
		{
			transform.position = netPosition;
			transform.rotation = rotation;
			received = true;
		}
	}
}

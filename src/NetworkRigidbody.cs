using UnityEngine;

/// <summary>
/// A vehicle's network sync (ShadyDealerStart removes it from the dealer's car).
/// </summary>
public class NetworkRigidbody : Photon.MonoBehaviour
{
	// SKELETON: no caller needs a member; the sync itself is to be written.
}

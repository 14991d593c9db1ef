using UnityEngine;

/// <summary>
/// The name label over another player's (or a bot's) vehicle. It lives in
/// GameGUI.playerNamesContainer, whose origin is the screen's centre in pixels, and each frame moves
/// to where its vehicle shows on screen; it goes when the vehicle goes.
/// </summary>
public class PlayerNameTextFollow : MonoBehaviour
{
	public float height = 2.5f; //Above the vehicle's origin
	public float maxDistance = 150; //Farther vehicles show no name

	Transform target;
	UILabel label;

	public void SetTarget(Transform target, PhotonPlayer player)
	{
		this.target = target;
		label = GetComponentInChildren<UILabel>();
		label.text = GameManager.SP.GetName(player);
	}

	void LateUpdate()
	{
		if (target == null)
		{
			Destroy(gameObject);
			return;
		}

		Vector3 screenPos = Camera.main.WorldToScreenPoint(target.position + Vector3.up * height);
		// z is the distance in front of the camera: hidden behind it and far away.
		label.enabled = screenPos.z > 0 && screenPos.z < maxDistance;
		transform.localPosition = new Vector3(screenPos.x - Screen.width * 0.5f, screenPos.y - Screen.height * 0.5f, 0);
	}
}

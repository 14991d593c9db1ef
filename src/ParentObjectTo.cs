using UnityEngine;

/// <summary>
/// Keeps this object at its target's position, as if it were parented to it, but
/// without taking the target's rotation: EventManager turns its arrow indicator itself.
/// </summary>
public class ParentObjectTo : MonoBehaviour
{
	[HideInInspector] public Transform targetParent; //Set at runtime by EventManager

	void LateUpdate()
	{
		// A destroyed target is null here; EventManager hands over the new car.
		if (targetParent != null)
			transform.position = targetParent.position;
	}
}

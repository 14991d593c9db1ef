using UnityEngine;

public class ParentObjectTo : MonoBehaviour
{
	public Transform targetParent;

	// SKELETON: nothing follows targetParent yet.
}

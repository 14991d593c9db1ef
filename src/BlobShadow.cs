using UnityEngine;

public class BlobShadow : MonoBehaviour
{
	public Transform targetParent;

	// SKELETON: nothing follows targetParent yet.
}

/*
 * Each frame, this object is aimed at a point beside the target, offset along the target's right
 * axis, and then turned a quarter turn sideways plus extraAngle about z.
 */
using UnityEngine;

public class SuspensionLookAt : MonoBehaviour {

	public Transform target;
	public float extraAngle;
	private Quaternion addedRotation;
	private float rightOffset;
	
	// Use this for initialization
	void Start () {
		// The offset is half the target renderer's x extent and is flipped for objects on the
		// positive local x side, so an extent of 0.8 gives 0.4 or -0.4.
		rightOffset = target.renderer.bounds.extents.x / 2;
		if(transform.localPosition.x > 0){
			rightOffset *= -1;
		}
	}
	
	void Update () {
		Debug.DrawLine(target.position+target.right*rightOffset, transform.position,Color.green);
		Debug.DrawRay(target.position,target.right*rightOffset,Color.yellow);
		transform.LookAt(target.position+target.right*rightOffset,transform.parent.up);
		if(transform.localPosition.x > 0){
			transform.rotation *= Quaternion.Euler(0,-90,extraAngle);
		}else{
			transform.rotation *= Quaternion.Euler(0,90,extraAngle);	
		}
		
	}
}

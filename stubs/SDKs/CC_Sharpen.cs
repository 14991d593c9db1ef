// Stand-in for the Colorful image effects' sharpen filter (CC_Sharpen): a camera component that is only switched on or off.
using UnityEngine;

public class CC_Sharpen : MonoBehaviour
{
}

/*
 * Holds a static, writable level count of five for other code.
 */
using UnityEngine;

public class GameInfo : MonoBehaviour {
    public static int levelCount = 5;
}

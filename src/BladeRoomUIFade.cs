/*
 * A component whose Start and Update are both empty and do nothing.
 */
using UnityEngine;

public class BladeRoomUIFade : MonoBehaviour
{
    void Start ()
    {
    
    }
	
	void Update ()
    {
	
	}
}

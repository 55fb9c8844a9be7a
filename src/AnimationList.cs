/*
 * Exposes an event that reports a finished animation by its string id.
 */
using UnityEngine;

public class AnimationList : MonoBehaviour
{
	public event AnimationComplete OnAnimationComplete;

	public delegate void AnimationComplete(string id);

	public void AddAnimation()
	{
		
	}
}

/*
 * Drives the shield dome's impact and ending. HandleImpact adds an impact effect and records where
 * the hit came from; Update turns that effect toward the hit every frame. Done plays the end
 * animation and removes the dome effect after one second.
 */
using UnityEngine;
using System.Collections;

public class ShieldEffect : MonoBehaviour
{
	Effect mEffect;
	Vector3 mHitDirection;
	Animator mAnimator;
	void Awake()
	{
		mAnimator = GetComponent<Animator>();
	}
	
	void Update()
	{
		if(mEffect != null)
		{
			Quaternion q = new Quaternion();
			// Faces the impact effect along the hit direction, with world up as up.
			q.SetLookRotation(mHitDirection, Vector3.up);
			mEffect.transform.rotation = q;
		}
	}
	
	public void HandleImpact(Vector3 hitDirection, SelroTor blade)
	{
		mHitDirection = hitDirection;
		mEffect = blade.EffectComponent.AddEffect("VFX/FX_Shield_Impact", true);
	}
	
	public void Done(SelroTor blade)
	{
		// Without an Animator nothing is scheduled, so the dome is not removed here.
		if(mAnimator != null)
		{
			mAnimator.SetBool("End_Idle", true);
			StartCoroutine(KillCoroutine(blade));
		}
	}
	
	IEnumerator KillCoroutine( SelroTor blade )
	{
		yield return new WaitForSeconds(1.0f);
		blade.EffectComponent.RemoveEffect(GetComponent<Effect>());
	}
}

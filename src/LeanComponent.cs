/*
 * Each update, tilts the blade's tilt transform so its local up axis matches the arena ground
 * normal at the blade's position; call Initialize before Update.
 */
using UnityEngine;

public class LeanComponent 
{
	private SelroTor mBlade;
	
	public LeanComponent()
	{
		
	}
	
	public void Initialize( SelroTor blade )
	{
		mBlade = blade;
	}
	
	public void Reset()
	{
		
	}
	
	public void Update( float dTime )
	{
        Vector3 norm = ArenaManager.Instance.GetGroundNormalAtLocation( mBlade.transform.position );
    
        Quaternion rot = Quaternion.identity;
        rot.SetFromToRotation( Vector3.up, norm );

        mBlade.TiltTransform.localRotation = rot;
	}
}

/*
 * Breaks a blade apart by moving its three model pieces onto separate physics bodies. Initialize
 * loads three holder prefabs from Resources and keeps them inactive; the middle holder variant is
 * chosen by the bottom part's RipFire flag. Explode activates each holder at its piece, reparents
 * the piece under it, clears its motion and applies an explosion force from a point near the
 * bottom piece. Reset only deactivates the holders; ModelComponent.PositionGeometry is what moves
 * pieces back under the blade. GetExplosionPos gives a point between the blade and the camera.
 */
using System;
using UnityEngine;

public class ExplodeComponent
{
	/// <summary>
	/// Multiplied by Time.fixedDeltaTime in Explode. At 0.02 this gives 1600 for the middle and top
	/// pieces and 1200 for the bottom, which gets 0.75 of the force.
	/// </summary>
	private const float kExplodeStrenght = 80000;

	private GameObject mBottom;
	private GameObject mMiddle;
	private GameObject mTop;
    private SelroTor mBlade;

	public void Initialize(SelroTor blade)
	{
		mBottom = GameObject.Instantiate(Resources.Load<GameObject>("PhysicHolders/BottomPhysicObject"));
		mBottom.SetActive(false);

        if (blade.Bottom.RipFire)
        {
            mMiddle = GameObject.Instantiate(Resources.Load<GameObject>("PhysicHolders/MiddlePhysicsObjectRipFire"));
        }
        else
        {
            mMiddle = GameObject.Instantiate(Resources.Load<GameObject>("PhysicHolders/MiddlePhysicObject"));
        }
		
		mMiddle.SetActive(false);

		mTop = GameObject.Instantiate(Resources.Load<GameObject>("PhysicHolders/TopPhysicObject"));
		mTop.SetActive(false);

		mBlade = blade;
	}

	public void Destroy()
	{
		if(mBottom != null)
		{
			GameObject.Destroy(mBottom);
			mBottom = null;
		}

		if(mMiddle != null)
		{
			GameObject.Destroy(mMiddle);
			mMiddle = null;
		}

		if(mTop != null)
		{
			GameObject.Destroy(mTop);
			mTop = null;
		}
	}

	public void Reset()
	{
		mBottom.SetActive(false);
		mTop.SetActive(false);
		mMiddle.SetActive(false);
	}

	public void Update(float dTime)
	{
	}

	public void Explode()
	{
        Transform topPiece = mBlade.ModelComponent.TopPiece;
        Transform middlePiece = mBlade.ModelComponent.MiddlePiece;
        Transform bottomPiece = mBlade.ModelComponent.BottomPiece;

        BladeDisk middleDisk = mBlade.Middle;

		// The explosion origin sits slightly below and offset in z from the bottom piece. It later
		// shifts +0.75 in x for the middle piece and then -1.5 for the top, so the pieces are
		// pushed in different directions.
		Vector3 explodePos = bottomPiece.position;
		explodePos.y -= 0.1f;
		explodePos.z += 0.1f;

		mBottom.SetActive(true);
		Rigidbody physics = mBottom.GetComponent<Rigidbody>();
		physics.velocity = Vector3.zero;
		physics.angularVelocity = Vector3.zero;
		// The holder moves to the piece's world position first; the piece is then reparented and
		// zeroed locally so it sits at the holder's origin.
		mBottom.transform.position = new Vector3(bottomPiece.position.x, bottomPiece.position.y, bottomPiece.position.z );
		bottomPiece.parent = mBottom.transform;
		bottomPiece.localPosition = Vector3.zero;
		bottomPiece.localRotation = Quaternion.identity;
		physics.AddExplosionForce(kExplodeStrenght * Time.fixedDeltaTime * 0.75f, explodePos, 5.0f );

		mMiddle.SetActive(true);
		physics = mMiddle.GetComponent<Rigidbody>();
		physics.velocity = Vector3.zero;
		physics.angularVelocity = Vector3.zero;
		// The middle holder is raised 0.15 above the piece, and the piece is moved down inside it
		// by an amount that depends on the middle disk's RipFire flag and bottom bound.
		mMiddle.transform.position = new Vector3(middlePiece.position.x, middlePiece.position.y + 0.15f, middlePiece.position.z );
		middlePiece.parent = mMiddle.transform;
        if (middleDisk.RipFire)
        {
            middlePiece.localPosition = new Vector3(0.0f, -0.1f, 0.0f);
        }
        else
        {
            middlePiece.localPosition = new Vector3(0.0f, -0.05f - middleDisk.BottomBound, 0.0f);
        }
		
		middlePiece.localRotation = Quaternion.identity;
		explodePos.x += 0.75f;
		physics.AddExplosionForce(kExplodeStrenght * Time.fixedDeltaTime, explodePos, 5.0f );

        mTop.SetActive(true);
        physics = mTop.GetComponent<Rigidbody>();
        physics.velocity = Vector3.zero;
        physics.angularVelocity = Vector3.zero;
			// The top holder is raised 0.25, and the top piece is lowered within it using the top
			// part's bottom bound.
			mTop.transform.position = new Vector3( topPiece.position.x, topPiece.position.y + 0.25f, topPiece.position.z );
			topPiece.parent = mTop.transform;
        
			//D our body center down by Blade Bound - quick hack
        float c = mBlade.Top.BottomBound - 0.04478f;
        topPiece.localPosition = new Vector3(0.0f, -c, 0.0f);
        topPiece.localRotation = Quaternion.identity;
        explodePos.x -= 1.5f;
        physics.AddExplosionForce(kExplodeStrenght * Time.fixedDeltaTime, explodePos, 5.0f);
	}

	/// <summary>
	/// Returns a point two units from the blade toward the camera, measured on the horizontal
	/// plane, and one unit lower. With the blade at the origin and the camera at (0,3,4), the
	/// result is (0,-1,2).
	/// </summary>
	public Vector3 GetExplosionPos()
	{
		Vector3 camPos = Vector3.zero;
		Vector3 camAtPos = Vector3.zero;

		CameraManager.Instance.GetCameraPosAndAtDir(ref camPos, ref camAtPos);
	    Vector3 camVec = camPos - mBlade.transform.position;

        camVec.y = 0;
        camVec.Normalize();

        camPos = mBlade.transform.position + camVec * 2;
        camPos.y-= 1;

        return camPos;
	}
}

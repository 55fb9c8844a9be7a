/*
 * Drives the scene's main camera through pooled camera behaviours. SetCamera takes a behaviour of
 * the requested type from a per-type free list. When given a transition length, it keeps the
 * previous behaviour as the dying camera so Update can blend from it to the new one. Each step,
 * StartUpdate moves the current pose into the last-step slots, Update computes a new current
 * position, rotation, roll and field of view, and SetInterpolatedPos blends between the two and
 * adds the impact shake. A set override camera replaces the active one in Update. Initialize must
 * run before the other calls, since it caches the cameras and creates the pool array.
 */
using UnityEngine;

public class CameraManager
{
	private Camera mMainCamera;
    private Camera mUnderlayCamera;

	private BaseCamera[] mCameraLists;

	private BaseCamera mDyingCamera;
	private BaseCamera mActiveCamera;
	private BaseCamera mOverrideCamera;
	private Transform mTargetTransform;

    public Vector3 ImpactOffset { get; private set; }

    private float mTransitionLength;
	private float mTransitionTime;

	private Vector3 mLastUpdatePosition;
	private Quaternion mLastUpdateRotation;
	private float mLastUpdateRoll;
    private float mLastUpdateFOV;

    private Vector3 mCurrentUpdatePosition;
	private Quaternion mCurrentUpdateRotation;
	private float mCurrentUpdateRoll;
    private float mCurrentUpdateFOV;

    /// <summary>
    /// Impact shake timer. Values below 1 mean a shake is playing, and any value of 1 or more means
    /// idle. It starts parked at 10 so nothing shakes until PlayCameraImpact resets it to 0.
    /// </summary>
    private float mCameraImpactTime = 10.0f;
    private bool mHardCameraHit;

	
	private RenderEffect mMainCameraRenderEffect;

    private static CameraManager s_Instance;
    /// <summary>
    /// Created lazily on first access. The constructor does nothing, so Initialize still has to be
    /// called before use.
    /// </summary>
    public static CameraManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new CameraManager();
            }
            return s_Instance;
        }
    }

	public CameraManager()
	{
	}

	public void Initialize()
	{
		// Empty scene object that SetCamera uses as the first target when it is given null.
		mTargetTransform = new GameObject().transform;

		mMainCamera = Camera.main;

        mUnderlayCamera = GameObject.Find("3D Underlay Camera").GetComponent<Camera>();

		mMainCameraRenderEffect = mMainCamera.gameObject.GetComponent<RenderEffect>();

		mMainCameraRenderEffect.SetUILighting(false);


        Vector2 targetAspect = new Vector2(4.0f, 3.0f);
        float initialFOV = 50;

        // Scales the 50 degree base field of view by the ratio of 4:3 to the screen's aspect, so
        // wider screens get a smaller value. On 1920x1080, 1.333 / 1.778 * 50 gives 37.5.
        mMainCamera.fieldOfView = (targetAspect.x / targetAspect.y) / (Screen.width / (float)Screen.height) * initialFOV;

        if (mUnderlayCamera != null)
        {
            mUnderlayCamera.fieldOfView = mMainCamera.fieldOfView;
        }

        // One free-list head per camera type, indexed by the enum value. Every slot starts empty,
        // so GetCamera builds new instances until cameras are returned.
        mCameraLists = new BaseCamera[(int) BaseCamera.CameraType.NUMTYPES];
		for (int i = 0; i < (int) BaseCamera.CameraType.NUMTYPES; i++)
		{
			mCameraLists[i] = null;
		}

		// Gives the main camera's transform to the audio manager as the listener's parent.
		AudioManager.Instance.SetAudioListenerParent(mMainCamera.transform);
	}


	/// <summary>
	/// Call at the start of each step, before Update. It puts the active camera at the pose from
	/// the last step, then copies that pose into the last-step slots so SetInterpolatedPos can
	/// blend from it toward the pose Update is about to compute.
	/// </summary>
	public void StartUpdate()
	{
		if (mActiveCamera != null)
		{
			mActiveCamera.SetPositionAndRotationDirectly(mCurrentUpdatePosition, mCurrentUpdateRotation, mCurrentUpdateRoll);
		}

		mLastUpdatePosition = mCurrentUpdatePosition;
		mLastUpdateRotation = mCurrentUpdateRotation;
		mLastUpdateRoll = mCurrentUpdateRoll;
        mLastUpdateFOV = mCurrentUpdateFOV;

    }


	/// <summary>
	/// t is the fraction between the last step's pose and the current one: 0 gives the last pose
	/// and 1 the current. Position, rotation, roll and field of view all use the same t. The shake
	/// is added afterwards so it sits on top of the blended position. Nothing happens without an
	/// active camera, even if an override is set.
	/// </summary>
	public void SetInterpolatedPos(float t)
	{
		if (mActiveCamera != null)
		{
			Vector3 interpolatePos = Vector3.Lerp(mLastUpdatePosition, mCurrentUpdatePosition, t);
			Quaternion interpolateRotation = Quaternion.Lerp(mLastUpdateRotation, mCurrentUpdateRotation, t);
			float interpolateRoll = mLastUpdateRoll * (1 - t) + mCurrentUpdateRoll * t;

			mActiveCamera.SetPositionAndRotationDirectly(interpolatePos, interpolateRotation, interpolateRoll);

            mMainCamera.fieldOfView = Mathf.Lerp(mLastUpdateFOV, mCurrentUpdateFOV, t); 

            if (mUnderlayCamera != null)
            {
                mUnderlayCamera.fieldOfView = mMainCamera.fieldOfView;
            }

            ApplyImpact(); 
		}
	}


	/// <summary>
	/// Writes this step's pose into the mCurrentUpdate fields. The override camera wins outright.
	/// Otherwise the active camera is used, blended from the dying camera while a transition is
	/// running.
	/// </summary>
	public void Update(float dTime)
	{
		if (mOverrideCamera != null)
		{
			Vector3 pos = Vector3.zero; 
			Quaternion rotation = Quaternion.identity; 
			float roll = 0;

			mOverrideCamera.GetPositionAndRotation(dTime, ref pos, ref rotation, ref roll); 

			mCurrentUpdatePosition = pos; 
			mCurrentUpdateRoll = roll;
            mCurrentUpdateFOV = mOverrideCamera.GetFOV();

            // Rotation reaches mCurrentUpdateRotation only through this ref argument, while
            // position and roll are copied directly above.
            mOverrideCamera.SetPositionAndRotation(pos, rotation, roll, ref mCurrentUpdateRotation);
		}
		else if (mActiveCamera != null)
		{
			Vector3 activePosition = Vector3.zero;
			Quaternion activeRotation = Quaternion.identity;
			float activeRoll = 0;

			mActiveCamera.GetPositionAndRotation(dTime, ref activePosition, ref activeRotation, ref activeRoll);

			if (mDyingCamera != null)
			{
				mTransitionTime += dTime; 

				// Once the elapsed time reaches the transition length, the dying camera goes back
				// to its pool and this step uses the active camera alone.
				if (mTransitionTime >= mTransitionLength)
				{
					ReturnCamera(mDyingCamera);
					mDyingCamera = null;

                    mCurrentUpdatePosition = activePosition;
				    mCurrentUpdateRoll = activeRoll;
                    mCurrentUpdateFOV = mActiveCamera.GetFOV(); 

                    mActiveCamera.SetPositionAndRotation(activePosition, activeRotation, activeRoll, ref mCurrentUpdateRotation);
				}
				else
				{
					Vector3 dyingPosition = Vector3.zero;
					Quaternion dyingRotation = Quaternion.identity;
					float dyingRoll = 0;

					mDyingCamera.GetPositionAndRotation(dTime, ref dyingPosition, ref dyingRotation, ref dyingRoll);

                    // Both cameras advance every step during a transition. mDyingCamera is only
                    // set when SetCamera got a length above 0.0001, so this division has a nonzero
                    // divisor. With a 0.4 s transition, 0.1 s in gives a factor of 0.25 from the
                    // dying camera's values toward the active one's.
                    mCurrentUpdateFOV = Mathf.Lerp(mDyingCamera.GetFOV(), mActiveCamera.GetFOV(), (mTransitionTime / mTransitionLength));
					mActiveCamera.BlendToPositionAndRotation(dyingPosition, dyingRotation, dyingRoll,
															activePosition, activeRotation, activeRoll,
															(mTransitionTime / mTransitionLength),
															ref mCurrentUpdatePosition, ref mCurrentUpdateRotation, ref mCurrentUpdateRoll);
				}
			}
			else
			{
				mCurrentUpdatePosition = activePosition;
				mCurrentUpdateRoll = activeRoll;
                mCurrentUpdateFOV = mActiveCamera.GetFOV(); 

                mActiveCamera.SetPositionAndRotation(activePosition, activeRotation, activeRoll, ref mCurrentUpdateRotation);
			}

		}


        // Advances the shake at four times the fixed-step delta, so if Update runs once per fixed
        // step a shake lasts about 0.25 s. Reaching 1 parks the timer back at 10.
        if (mCameraImpactTime < 1.0f)
        {
            mCameraImpactTime += TimingManager.Instance.GetFixedUpdateDeltaTime() * 4.0f;

            if (mCameraImpactTime >= 1.0f)
            {
                mCameraImpactTime = 10.0f;
            }
        }
    }
	
	public BaseCamera GetActiveCamera()
	{
		if (mOverrideCamera != null)
		{
			return mOverrideCamera; //override camera takes precedence
		}
		return mActiveCamera;
	}
	
	/// <summary>
	/// Passing null clears the override, and Update goes back to the active camera. A non-null
	/// override is bound to the main camera's transform as FRAME type and is never taken from or
	/// returned to the pool.
	/// </summary>
	public void SetCameraOverride(BaseCamera camera)
	{
		mOverrideCamera = camera;

		if (camera != null)
		{
			mOverrideCamera.SetCamera(mMainCamera.transform, BaseCamera.CameraType.FRAME);
		}
	}

    /// <summary>
    /// Set once SetToBattleDefault has applied its camera and cleared by SetCamera, so repeated
    /// calls do not restart the transition.
    /// </summary>
    private bool wasAtDefault = false;
    public void SetToBattleDefault()
    {
        if (!wasAtDefault)
        {
            // Uses a 0.4 s blend, with the local blade as first target and the remote blade as
            // second.
            SetCamera(BaseCamera.CameraType.FIRSTPERSON, BladeManager.Instance.GetLocalBlade().transform, BladeManager.Instance.GetRemoteBlade().transform, 0.4f, new Vector3(3.0f, 1.2f, 0.0f), new Vector3(9.0f, 4.5f, 0.0f));
            wasAtDefault = true;
        }
    }


    /// <summary>
    /// Returns early while Locked is true. Any leftover dying camera is returned first, so at most
    /// one transition runs at a time. If there was no active camera, the dying camera stays null
    /// and the new camera is used at once with no blend.
    /// </summary>
    public void SetCamera(BaseCamera.CameraType type, Transform target0, Transform target1 = null, float transitionLength = 0f, Vector3 vParam1 = default(Vector3), Vector3 vParam2 = default(Vector3))
	{
        if (Locked)
        {
            return;
        }

        wasAtDefault = false;

        //make sure there is nothing leftover from previous dying camera
        if (mDyingCamera != null)
		{
			ReturnCamera(mDyingCamera);
			mDyingCamera = null;
		}
		
		//setup transition between old camera and new one, or just return old camera
		if (transitionLength > 0.0001f)
		{
			mDyingCamera = mActiveCamera;
		}
		else if (mActiveCamera != null)
		{
			ReturnCamera(mActiveCamera);
			mActiveCamera = null;
		}
		
		//reset transition start time
		mTransitionTime = 0.0f;
		mTransitionLength = transitionLength;
		
		//get new active camera
		mActiveCamera = GetCamera(type);

        // The fallback target keeps the new camera from being handed a null first target.
        if (target0 == null)
        {
            target0 = mTargetTransform;
        }
		
		//set initial camera params and targeting
		mActiveCamera.SetTargets(target0, target1);
		mActiveCamera.SetParams(vParam1, vParam2);
        // Roll starts at 0 on every switch, including for reused pooled instances.
        mActiveCamera.SetRollValue(0.0f);
    }
    /// <summary>
    /// Drops the active camera without returning it to the pool. StartUpdate, SetInterpolatedPos
    /// and the active branch of Update then do nothing until SetCamera runs again.
    /// </summary>
    public void KillCamera()
    {
        mActiveCamera = null;
    }


    public void GetCameraPosAndAtDir(ref Vector3 pos, ref Vector3 atDir)
	{
		pos = mMainCamera.transform.position;
        atDir = mMainCamera.transform.forward;
    }

    public float GetCameraFOV()
    {
        return mMainCamera.fieldOfView;
    }

	/// <summary>
	/// A new hit restarts the shake only when the current one is more than a quarter done (timer
	/// above 0.25) or idle. The hard flag is set either way, so it can change the strength of a
	/// shake already playing.
	/// </summary>
	public void PlayCameraImpact(bool hard = false)
	{
        if (mCameraImpactTime > 0.25f)
        {
            mCameraImpactTime = 0.0f;
        }

        mHardCameraHit = hard;
	}

	//sets lighting
	public void PlayLightFlash(Color color, float intensity, float duration = 0.5f)
	{
		if (mMainCameraRenderEffect != null)
		{
			mMainCameraRenderEffect.PlayLightFlash(color, intensity, duration);
		}
	}
	public void SetLightToDark()
	{
		if (mMainCameraRenderEffect != null)
		{
			mMainCameraRenderEffect.SetLightToDark();
		}
	}
	public void PlayLightIntro(float duration)
	{
		if (mMainCameraRenderEffect != null)
		{
			mMainCameraRenderEffect.PlayLightIntro(duration);
		}
	}
	
	public void SetLightColor(Color color)
	{
		if (mMainCameraRenderEffect != null)
		{
			mMainCameraRenderEffect.SetLightColor(color);
		}
	}

	
	public void SetLightColorToDefault()
	{
		if (mMainCameraRenderEffect != null)
		{
			mMainCameraRenderEffect.SetLightColorToDefault();
		}
	}

	public void SetCameraRoll(float x)
	{
		if (mActiveCamera != null)
		{
			mActiveCamera.SetRollValue(x);
		}
	}

	public void SetUILighting(bool value)
	{
		mMainCameraRenderEffect.SetUILighting(value);
	}

	/// <summary>
	/// Pops the head of the type's free list if there is one. Otherwise it builds a new camera of
	/// the matching class and binds it to the main camera's transform. Types not listed in the
	/// switch give null.
	/// </summary>
	private BaseCamera GetCamera(BaseCamera.CameraType type)
	{
		BaseCamera camera = null;
		
		//check to see if there is an available camera in the heap
		if (mCameraLists[(int) type] == null)
		{
			switch (type)
			{
				case BaseCamera.CameraType.FOLLOW:
					camera = new FollowCamera();
					camera.SetCamera(mMainCamera.transform, type);
					break;
				
				case BaseCamera.CameraType.FOLLOWBEHIND:
					camera = new FollowBehindCamera();
					camera.SetCamera(mMainCamera.transform, type);
					break;
				
				case BaseCamera.CameraType.LOOKAT:
					camera = new LookAtCamera();
					camera.SetCamera(mMainCamera.transform, type);
					break;
				
				case BaseCamera.CameraType.ORBIT:
					camera = new OrbitCamera();
					camera.SetCamera(mMainCamera.transform, type);
					break;

                    case BaseCamera.CameraType.HIGH_ORBIT:
                        camera = new HighOrbitCamera();
                        camera.SetCamera(mMainCamera.transform, type);
                        break;

                    case BaseCamera.CameraType.CIRCLE:
					camera = new CircleCamera();
					camera.SetCamera(mMainCamera.transform, type);
					break;
				
				case BaseCamera.CameraType.FRAME:
					camera = new FrameCamera();
					camera.SetCamera(mMainCamera.transform, type);
					break;

				case BaseCamera.CameraType.FIRSTPERSON:
					camera = new FirstPersonCamera();
					camera.SetCamera(mMainCamera.transform, type);
					break;
				
				case BaseCamera.CameraType.TRANSFORM:
					camera = new TransformCamera();
					camera.SetCamera(mMainCamera.transform, type);
					break;
				case BaseCamera.CameraType.FLYBY:
					camera = new FlyByCamera();
					camera.SetCamera(mMainCamera.transform, type);
					break;
				
				case BaseCamera.CameraType.CONSTRAINTFOLLOW:
					camera = new ConstraintFollowCamera();
					camera.SetCamera(mMainCamera.transform, type);
					break;

				case BaseCamera.CameraType.COPYCAMERA:
					camera = new CopyCamera();
					camera.SetCamera(mMainCamera.transform, type);
					break;
			}
		}
		else
		{
			camera = mCameraLists[(int) type];
			mCameraLists[(int) type] = camera.mNext;
		}
		
		return camera;
	}
	
	/// <summary>
	/// Pushes the camera onto the front of its type's free list through its mNext link, so the most
	/// recently returned instance is the next one reused.
	/// </summary>
	private void ReturnCamera(BaseCamera camera)
	{
		BaseCamera.CameraType type = camera.GetCameraType();
		
		camera.mNext = mCameraLists[(int) type];
		mCameraLists[(int) type] = camera;
	}

    /// <summary>
    /// While shaking, each axis takes its own Perlin sample at a different input offset so the axes
    /// move independently. Subtracting 0.5 centres a sample on zero, and distance scales it. On a
    /// hard hit, a sample of 0.7 gives 0.2 * 0.3 = 0.06 units. ImpactOffset is reset to zero when
    /// idle.
    /// </summary>
    private void ApplyImpact()
    {
        if (mCameraImpactTime < 1.0f)
        {
            float distance = 0.05f;

            if (mHardCameraHit)
            {
                distance = 0.3f;
            }

            ImpactOffset = new Vector3((Mathf.PerlinNoise(mCameraImpactTime * 5.0f, 0.0f) - 0.5f) * distance, (Mathf.PerlinNoise(mCameraImpactTime * 5.0f + 234.0f, 0.0f) - 0.5f) * distance, (Mathf.PerlinNoise(mCameraImpactTime * 5.0f + 4456.0f, 0.0f) - 0.5f) * distance);

            mMainCamera.transform.position += ImpactOffset;
        }
        else
        {
            ImpactOffset = new Vector3(0,0,0);
        }
    }


    private void ApplyImpactOld()
	{
		if (mCameraImpactTime < 1.0f)
		{
            if (mHardCameraHit)
            {
                mMainCamera.transform.Rotate(new Vector3(-9.0f * (1.0f - mCameraImpactTime) * Mathf.Sin(mCameraImpactTime * 2.0f * Mathf.PI), 0.0f, 0.0f));
            }
            else
            {
                mMainCamera.transform.Rotate(new Vector3(-5.0f * (1.0f - mCameraImpactTime) * Mathf.Sin(mCameraImpactTime * 2.0f * Mathf.PI), 0.0f, 0.0f));
            }
		}
	}
    
    /// <summary>
    /// Only SetCamera checks this flag. Overrides, KillCamera and the light calls ignore it.
    /// </summary>
    public bool Locked;
}

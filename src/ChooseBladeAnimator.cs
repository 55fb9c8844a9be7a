/*
 * Shows an assembled three-part blade in a scene and animates swapping whole blades or single
 * parts, separating the parts and fusing them back together. ChooseBladeAnimator keeps two
 * BladeHolder instances, one current and one spare, plus a free list of PartHolder objects.
 * ShowBlade and the ShowNext methods take holders from that list, fill them with part objects from
 * BladeManager and hand them to a BladeHolder. Each BladeHolder moves its parts with MotionAnim
 * instances and chains their completion callbacks to step through BladeAnimationState. Update must
 * run every frame: it advances the shared spin angle sRotation, then updates both holders, which
 * reapply that angle to each part.
 */
using UnityEngine;

public class ChooseBladeAnimator
{
	/// <summary>
	/// Spin angle in degrees, shared by every instance and applied about Y by SetRotation. Update
	/// wraps it into 0 to 360; for example, 350 plus a 20 degree step becomes 10.
	/// </summary>
	public static float sRotation = 0;
	/// <summary>
	/// Degrees per second while fused. Update also uses it as the 360 degree period when it wraps
	/// sRotation.
	/// </summary>
	public const float kRotationSpeed = 360;	//deg/sec
	/// <summary>
	/// Seconds for a separate or a vertical fuse. The horizontal fuse chain uses 0.25, 0.5 and 0.1
	/// of it for its later steps.
	/// </summary>
	public const float kJoinAnimationLen = 0.25f;
	/// <summary>
	/// Distance from a part to the pivot it swings around during a swap or a push; it is passed to
	/// GetRotationPivot.
	/// </summary>
	public const float kMotionHolderRadius = 2;
	public const float kMotionHolderHorizontalRadius = 0.5f;
	public const float kMotionHolderSpeed = 335;
	
    /// <summary>
    /// Separated positions of the three parts: where SeparateBlade sends them and where
    /// SetAsTopPart and its siblings first place a new holder. These statics are shared by every
    /// animator and are rewritten by the constructor and SetAnimStyle; a running motion keeps the
    /// copy it took when it started.
    /// </summary>
    public static Vector3 kTopPosVec;
    public static Vector3 kMiddlePosVec;
    public static Vector3 kBottomPosVec;

    /// <summary>
    /// Rotations the parts reach when separated. SetAnimStyle assigns them; the constructor does
    /// not.
    /// </summary>
    public static Quaternion kTopSeparatedRot;
    public static Quaternion kMiddleSeparatedRot;
    public static Quaternion kBottomSeparatedRot;

    /// <summary>
    /// Points where the horizontal fuse chain gathers the parts before it drops them onto their
    /// fused positions.
    /// </summary>
    public static Vector3 kFuseReadyTopPosVec;
    public static Vector3 kFuseReadyMiddlePosVec;
    public static Vector3 kFuseReadyBottomPosVec;

	public const float kSwitchOrientationTime = 1.0f;
    /// <summary>
    /// Scene root. Pooled holders are created under it, and GetClosestTop and GetClosestBottom
    /// measure distances from its position.
    /// </summary>
    private Transform mSceneParent;
    /// <summary>
    /// Exactly two holders. mCurrentBladeHolder indexes the one on show, and NextBlade gives the
    /// spare that a new blade rotates in on.
    /// </summary>
    private BladeHolder[] mBladeHolders;
    private int mCurrentBladeHolder;
    /// <summary>
    /// Head of a singly linked free list of part holders, chained through mNext; null when the list
    /// is empty.
    /// </summary>
    private PartHolder mPartHolders;
    /// <summary>
    /// In ShowBlade, NONE means replace the blade in place. The ShowNext methods treat any value
    /// other than CLOCKWISE as counterclockwise.
    /// </summary>
    public enum RotationDir
    {
        CLOCKWISE,
        COUNTERCLOCKWISE,
        NONE
    }

	/// <summary>
	/// VERTICAL is each holder's default. HORIZONTAL selects the multi-step fuse and drops the
	/// vertical offsets.
	/// </summary>
	public enum AnimationStyle
	{
		VERTICAL,
		HORIZONTAL
	}

    public delegate void StartSeparateDelegate();

    private StartSeparateDelegate mStartSeparateDelegate;
    private bool mTopInMotion;
    private bool mMiddleInMotion;
    private bool mBottomInMotion;
	/// <summary>
	/// Last style given to SetAnimStyle, returned by GetAnimStyle. Each BladeHolder keeps its own
	/// copy.
	/// </summary>
	private AnimationStyle mAnimStyle;


    // Use this for initialization
    public ChooseBladeAnimator(Transform parent)
    {
        // Writes a default layout into the shared statics, so constructing another animator
        // changes the targets that any existing one reads. The separated rotations are set later,
        // by SetAnimStyle.
        kTopPosVec = new Vector3(0, 0.125f, 0);
        kMiddlePosVec = new Vector3(.149f, 0.2f, -0.5f);
        kBottomPosVec = new Vector3(-.308f, 0.2f, -0.5f);

        kFuseReadyTopPosVec = new Vector3(0, 0.325f, 0);
        kFuseReadyMiddlePosVec = new Vector3(0, 0.1f, 0);
        kFuseReadyBottomPosVec = new Vector3(0, -0.125f, 0);

        mSceneParent = parent;
        // Both holders are built here and reused for the animator's lifetime; ShowBlade loads
        // blades into them.
        mBladeHolders = new BladeHolder[2];
        mBladeHolders[0] = new BladeHolder(this, parent, "BladeHolder0");
        mBladeHolders[1] = new BladeHolder(this, parent, "BladeHolder1");
    }

    public void Destroy()
    {
        // Destroys both blade holder objects, then walks the free list. The head is advanced
        // before each node is destroyed, so the list stays walkable.
        mBladeHolders[0].Destroy();
        mBladeHolders[1].Destroy();
        while (mPartHolders != null)
        {
            PartHolder partHolder = mPartHolders;
            mPartHolders = mPartHolders.mNext;
            partHolder.Destroy();
        }
    }

    public void Update(float dTime, float glowValue)
    {
        // Spin direction follows the current blade's top part. mTop is read without a null check,
        // so ShowBlade must have filled the current holder before the first Update.
        float sign = mBladeHolders[CurrentBlade].mTop.mCounterSpin ? -1 : 1;
		// Full speed while fused and 2.5 percent of it otherwise. At a dTime of 0.02, a fused
		// blade turns 7.2 degrees and a separated one turns 0.18.
		if (AnimationState == BladeAnimationState.Fused)
		{
        	ChooseBladeAnimator.sRotation += ChooseBladeAnimator.kRotationSpeed * dTime * sign;
		}
		else
		{
			ChooseBladeAnimator.sRotation += ChooseBladeAnimator.kRotationSpeed * dTime * 0.025f * sign;
		}
		
		// These are loops rather than a single subtraction, so a large dTime still lands in range.
		// The result stays between 0 and 360 inclusive.
		while(ChooseBladeAnimator.sRotation > kRotationSpeed)
		{
			ChooseBladeAnimator.sRotation -= kRotationSpeed;
		}
		
		while(ChooseBladeAnimator.sRotation < 0)
		{
			ChooseBladeAnimator.sRotation += kRotationSpeed;
		}

        // Both holders advance, so an outgoing blade finishes its motion after the index has moved
        // on.
        mBladeHolders[CurrentBlade].Update(dTime);
        mBladeHolders[NextBlade].Update(dTime);
    }

	public void SetAnimStyle(AnimationStyle style)
	{
		mAnimStyle = style;

		// Rewrites all nine shared targets for the chosen layout. Motions already running keep the
		// targets they copied at start, so the new values take effect from the next separate or
		// fuse.
		if (style == AnimationStyle.VERTICAL)
		{
			kTopPosVec = new Vector3(0, 0.556f, 0.413f);
			kMiddlePosVec = new Vector3(0f, 0.239f, 0.274f);
			kBottomPosVec = new Vector3(0f, -0.181f, 0.255f);

			kFuseReadyTopPosVec = new Vector3(0, 0.125f, 0);
			kFuseReadyMiddlePosVec = new Vector3(0, -.025f, 0);
			kFuseReadyBottomPosVec = new Vector3(0, -.475f, 0);

			kTopSeparatedRot = Quaternion.Euler(new Vector3(30, 0, 0));
			kMiddleSeparatedRot = Quaternion.Euler(new Vector3(30, 0, 0));
			kBottomSeparatedRot = Quaternion.Euler(new Vector3(20, 0, 0));
		}
		else if (style == AnimationStyle.HORIZONTAL)
		{
			kTopPosVec = new Vector3(0, 0.3f, 0);
			kMiddlePosVec = new Vector3(0.78f, 0.21f, -0.3f);
			kBottomPosVec = new Vector3(-0.77f, 0.1f, -0.3f);

			kFuseReadyTopPosVec = new Vector3(0, .325f, 0);
			kFuseReadyMiddlePosVec = new Vector3(0, .1f, 0);
			kFuseReadyBottomPosVec = new Vector3(0, -.1f, 0f);

			// Setting eulerAngles on a new quaternion gives the same rotation that
			// Quaternion.Euler would build.
			kTopSeparatedRot = new Quaternion();
			kTopSeparatedRot.eulerAngles = new Vector3(60, 0, 0f);

			kMiddleSeparatedRot = new Quaternion();
			kMiddleSeparatedRot.eulerAngles = new Vector3(60, 30, 0);

			kBottomSeparatedRot = new Quaternion();
			kBottomSeparatedRot.eulerAngles = new Vector3(35.8f, 332.6f, 0);
		}

		// Each holder uses the style to pick the fuse sequence and to decide whether swaps and
		// separation apply vertical offsets.
		mBladeHolders[0].SetAnimationStyle(style);
		mBladeHolders[1].SetAnimationStyle(style);
	}

	public AnimationStyle GetAnimStyle()
	{
		return mAnimStyle;
	}

    public BladeAnimationState AnimationState
    {
        // Reports the current holder only; the spare may still be moving.
        get { return mBladeHolders[mCurrentBladeHolder].GetAnimationState(); }
    }

    int CurrentBlade
    {
        get { return mCurrentBladeHolder; }
    }

    int NextBlade
    {
        // Returns the other of the two indices: 0 gives 1 and 1 gives 0.
        get 
        {
            if (mCurrentBladeHolder == 0)
            {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Builds a blade from three part ids and fills stats from the parts actually loaded. With a
    /// direction, it acts only when the current blade is Fused; a request in any other state is
    /// dropped and stats are left untouched.
    /// </summary>
    public void ShowBlade(BladePartId top, BladePartId middle, BladePartId bottom, RotationDir direction, BladeManager.BladeStats stats, bool isLocal)
    {
        if (direction == RotationDir.NONE)
        {
            // NONE replaces the current blade in place with no motion. CreateBlade first returns
            // the old parts to the pool.
            PartHolder topHolder = GetNewPartHolder();
            topHolder.SetAsTopPart(top, isLocal);
            PartHolder middleHolder = GetNewPartHolder();
            middleHolder.SetAsMiddlePart(middle, isLocal);
            PartHolder bottomHolder = GetNewPartHolder();
            bottomHolder.SetAsBottomPart(bottom, isLocal);
            mBladeHolders[CurrentBlade].CreateBlade(topHolder, middleHolder, bottomHolder);

            stats.SetStats(mBladeHolders[CurrentBlade].mTop.mPart,
                           mBladeHolders[CurrentBlade].mMiddle.mPart,
                           mBladeHolders[CurrentBlade].mBottom.mPart);
        }
        else if (mBladeHolders[CurrentBlade].GetAnimationState() == BladeAnimationState.Fused)
        {
            // The new blade goes into the spare holder, which then rotates in beside the outgoing
            // one.
            PartHolder topHolder = GetNewPartHolder();
            topHolder.SetAsTopPart(top, isLocal);
            PartHolder middleHolder = GetNewPartHolder();
            middleHolder.SetAsMiddlePart(middle, isLocal);
            PartHolder bottomHolder = GetNewPartHolder();
            bottomHolder.SetAsBottomPart(bottom, isLocal);
            mBladeHolders[NextBlade].CreateBlade(topHolder, middleHolder, bottomHolder);

            // The current holder swings out around a pivot ahead of it. The spare starts beside
            // that same pivot and swings into the spot the current one leaves, as
            // SetupRotationAnim arranges.
            mBladeHolders[CurrentBlade].MoveBlade(direction == RotationDir.CLOCKWISE, true);
            mBladeHolders[NextBlade].MoveBlade(direction == RotationDir.CLOCKWISE, false);

            stats.SetStats(mBladeHolders[NextBlade].mTop.mPart,
                           mBladeHolders[NextBlade].mMiddle.mPart,
                           mBladeHolders[NextBlade].mBottom.mPart);

            // The index flips only after both motions are set up, so the calls above still address
            // the old pair. Starting from 0, the new blade sits in holder 1 and holder 1 becomes
            // current.
            mCurrentBladeHolder++;
            if (mCurrentBladeHolder == 2)
            {
                mCurrentBladeHolder = 0;
            }
        }
    }

    public void PushBlade(float amount)
    {
    }

    public void GetCurrentStats(BladeManager.BladeStats stats)
    {
        // Uses the GetCurrent part getters, so during a part swap the stats describe the incoming
        // part.
        stats.SetStats(GetCurrentTopPart(), GetCurrentMiddlePart(), GetCurrentBottomPart());
    }

   public void ShowNextTop(BladePartId top, RotationDir direction, bool instant, bool isLocal)
   {
        // Ignored unless the current blade is Separated. The new part comes from the pool and is
        // handed over for an instant or an animated swap.
        if (mBladeHolders[CurrentBlade].mAnimState == BladeAnimationState.Separated)
        {
            PartHolder topHolder = GetNewPartHolder();
            topHolder.SetAsTopPart(top, isLocal);
            mBladeHolders[CurrentBlade].ShowNextTop(topHolder, direction == RotationDir.CLOCKWISE, instant);
        }
   }

    public void PushTop(float amount)
    {
    }

    public void ShowNextMiddle(BladePartId middle, RotationDir direction, bool instant, bool isLocal)
    {
        // Same rule as ShowNextTop, applied to the middle slot.
        if (mBladeHolders[CurrentBlade].mAnimState == BladeAnimationState.Separated)
        {
            PartHolder middleHolder = GetNewPartHolder();
            middleHolder.SetAsMiddlePart(middle, isLocal);
            mBladeHolders[CurrentBlade].ShowNextMiddle(middleHolder, direction == RotationDir.CLOCKWISE, instant);            
        }
    }

    public void PushMiddle(float amount)
    {
    }

    public void ShowNextBottom(BladePartId bottom, RotationDir direction, bool instant, bool isLocal)
    {
        // Same rule as ShowNextTop, applied to the bottom slot.
        if (mBladeHolders[CurrentBlade].mAnimState == BladeAnimationState.Separated)
        {
            PartHolder bottomHolder = GetNewPartHolder();
            bottomHolder.SetAsBottomPart(bottom, isLocal);
            mBladeHolders[CurrentBlade].ShowNextBottom(bottomHolder, direction == RotationDir.CLOCKWISE, instant);        
        }
    }


    public void PushBottom(float amount)
    {
    }


    public void SeparateBlade(StartSeparateDelegate separateDelegate)
    {
        // Acts on the current holder only.
        mBladeHolders[mCurrentBladeHolder].SeparateBlade();
    }

    public void FuseBlade()
    {
        // Acts on the current holder only; a blade that is not separated is fused again from
        // wherever its parts are.
        mBladeHolders[mCurrentBladeHolder].FuseBlade();
    }

    public bool IsMotionActive()
    {
        // True while either holder's whole-blade motion is in timed playback. A manual push does
        // not count, because MotionAnim.IsActive is false in manual mode.
        return mBladeHolders[0].IsMoving() || mBladeHolders[1].IsMoving();
    }

    public bool IsTopMotionActive()
    {
        // Checks the settled-part animation of each holder, not the incoming one. These animations
        // also carry the separate and fuse motions, so they report those as well.
        return mBladeHolders[0].IsTopMoving() || mBladeHolders[1].IsTopMoving();
            
    }

    public bool IsMiddleMotionActive()
    {
        return mBladeHolders[0].IsMiddleMoving() || mBladeHolders[1].IsMiddleMoving();
    }

    public bool IsBottomMotionActive()
    {
        return mBladeHolders[0].IsBottomMoving() || mBladeHolders[1].IsBottomMoving();
    }

    public BladePart GetClosestTop()
    {
        // Scans the settled and incoming top of each holder and returns the part whose holder lies
        // nearest the scene parent, or null when all four slots are empty. The strict comparison
        // keeps the earlier slot on a tie, and anything farther than 999999 units is never picked.
        BladePart closestBlade = null;
        float dist = 999999.0f;

        if (mBladeHolders[0].mTop != null)
        {
            float checkDist = (mBladeHolders[0].mTop.mHolder.transform.position - mSceneParent.position).magnitude;
            if (checkDist < dist)
            {
                dist = checkDist;
                closestBlade = mBladeHolders[0].mTop.mPart;
            }
        }

        if (mBladeHolders[0].mNextTop != null)
        {
            float checkDist = (mBladeHolders[0].mNextTop.mHolder.transform.position - mSceneParent.position).magnitude;

            if (checkDist < dist)
            {
                dist = checkDist;
                closestBlade = mBladeHolders[0].mNextTop.mPart;
            }
        }

        if (mBladeHolders[1].mTop != null)
        {
            float checkDist = (mBladeHolders[1].mTop.mHolder.transform.position - mSceneParent.position).magnitude;
            if (checkDist < dist)
            {
                dist = checkDist;
                closestBlade = mBladeHolders[1].mTop.mPart;
            }
        }

        if (mBladeHolders[1].mNextTop != null)
        {
            float checkDist = (mBladeHolders[1].mNextTop.mHolder.transform.position - mSceneParent.position).magnitude;

            if (checkDist < dist)
            {
                dist = checkDist;
                closestBlade = mBladeHolders[1].mNextTop.mPart;
            }
        }

        return closestBlade;
    }

    public BladePart GetClosestBottom()
    {
        // Same scan as GetClosestTop, over the four bottom slots.
        BladePart closestBlade = null;
        float dist = 999999.0f;

        if (mBladeHolders[0].mBottom != null)
        {
            float checkDist = (mBladeHolders[0].mBottom.mHolder.transform.position - mSceneParent.position).magnitude;

            if (checkDist < dist)
            {
                dist = checkDist;
                closestBlade = mBladeHolders[0].mBottom.mPart;
            }
        }

        if (mBladeHolders[0].mNextBottom != null)
        {
            float checkDist = (mBladeHolders[0].mNextBottom.mHolder.transform.position - mSceneParent.position).magnitude;

            if (checkDist < dist)
            {
                dist = checkDist;
                closestBlade = mBladeHolders[0].mNextBottom.mPart;
            }
        }

        if (mBladeHolders[1].mBottom != null)
        {
            float checkDist = (mBladeHolders[1].mBottom.mHolder.transform.position - mSceneParent.position).magnitude;

            if (checkDist < dist)
            {
                dist = checkDist;
                closestBlade = mBladeHolders[1].mBottom.mPart;
            }

        }

        if (mBladeHolders[1].mNextBottom != null)
        {
            float checkDist = (mBladeHolders[1].mNextBottom.mHolder.transform.position - mSceneParent.position).magnitude;

            if (checkDist < dist)
            {
                dist = checkDist;
                closestBlade = mBladeHolders[1].mNextBottom.mPart;
            }

        }

        return closestBlade;
    }

    public BladePartId GetCurrentTopId()
    {
        // Reads the settled part, unlike GetCurrentTopPart, which prefers the incoming one during
        // a swap. The slot must be filled.
        return mBladeHolders[CurrentBlade].mTop.mPart.GetBladePartId();
    }

    public BladePartId GetCurrentMiddleId()
    {
        return mBladeHolders[CurrentBlade].mMiddle.mPart.GetBladePartId();
    }

    public BladePartId GetCurrentBottomId()
    {
        return mBladeHolders[CurrentBlade].mBottom.mPart.GetBladePartId();
    }

    public BladePart GetCurrentTopPart()
    {
        // During a swap, mNextTop is the part being brought in, so it takes priority over the
        // outgoing mTop.
        if (mBladeHolders[CurrentBlade].mNextTop != null)
        {
            return mBladeHolders[CurrentBlade].mNextTop.mPart;
        }
        return mBladeHolders[CurrentBlade].mTop.mPart;        
    }

    public BladePart GetCurrentMiddlePart()
    {
        if (mBladeHolders[CurrentBlade].mNextMiddle != null)
        {
            return mBladeHolders[CurrentBlade].mNextMiddle.mPart;
        }
        return mBladeHolders[CurrentBlade].mMiddle.mPart;        
    }

    public BladePart GetCurrentBottomPart()
    {
        if (mBladeHolders[CurrentBlade].mNextBottom != null)
        {
            return mBladeHolders[CurrentBlade].mNextBottom.mPart;
        }
        return mBladeHolders[CurrentBlade].mBottom.mPart;        
    }

    public PartHolder GetNewPartHolder()
    {
        // Pops the head of the free list, creating a new holder under the scene parent first if
        // the list is empty, so the pool grows on demand.
        if (mPartHolders == null)
        {
            mPartHolders = new PartHolder(mSceneParent, "PartHolder");
            mPartHolders.mNext = null;
        }
        PartHolder holder = mPartHolders;
        mPartHolders = mPartHolders.mNext;
        return holder;
    }

    public void ReturnPartHolder(PartHolder holder)
    {
        // Clear destroys the holder's part object before the holder is pushed back. Returning a
        // holder that is already on the list would link it in twice.
        holder.Clear();
        holder.mNext = mPartHolders;
        mPartHolders = holder;
    }

	/// <summary>
	/// Spins a transform by sRotation about Y after the given rotation, so the spin happens in the
	/// frame already turned by localRotation. Every caller in this file passes a PartHolder's
	/// mLocalRotation, which is identity wherever it is set here, so the result is the plain spin.
	/// </summary>
	public static void SetRotation(Transform transform, Quaternion localRotation)
	{

		Quaternion rotation =  Quaternion.identity;
		rotation.eulerAngles = new Vector3(0, ChooseBladeAnimator.sRotation, 0);
		transform.localRotation = localRotation * rotation;
	}

    /// <summary>
    /// Tweens a target Transform by animating a hidden pivot and its child follower, then copying
    /// the follower's world pose onto the target each Update. A Play call sets up a timed run;
    /// SetManualAnimate switches to driving the same path by a percent supplied each frame.
    /// </summary>
    public class MotionAnim
    {

        public enum EaseType
        {
            NONE,
            IN,
            OUT,
            INOUT
        }

        public delegate void AnimFinished();


        private Vector3 mStartPos;
        private Vector3 mTargetPos;
        private Quaternion mStartRot;
        private Quaternion mTargetRot;
        private Vector3 mPivotOffset;

        private float mDuration;
        /// <summary>
        /// Elapsed seconds of a timed run. The run is active while this is below mDuration.
        /// </summary>
        private float mETime;

        private Transform mTargetTransform;
        private Transform mPivotTransform;

		/// <summary>
		/// The Transform being moved. It is null until the first Play call, and the manual branch
		/// of Update needs it set.
		/// </summary>
		private Transform mTarget;
        private AnimFinished mAnimFinished;

        private bool mManualAnimate;
        private bool mManualUpdated;
        /// <summary>
        /// Manual progress along the path. Vector3.Lerp and Quaternion.Slerp clamp it to 0..1, so
        /// values above 1 hold the end pose.
        /// </summary>
        private float mManualAnimatePercent = 0.0f;
        /// <summary>
        /// During a timed run, eased progress outside this range hides the target. Each Play call
        /// resets the range to 0..1, so SetVisibleRangePercent must come after the Play call.
        /// </summary>
        private float mVisiblePercentMin;
        private float mVisiblePercentMax = 1.0f;

        private EaseType mEaseType;

        public MotionAnim(Transform parent)
        {
            // The pivot sits under parent and the follower under the pivot, so rotating the pivot
            // swings the follower around it.
            mPivotTransform = new GameObject("MotionPivotTransform").transform;
            mPivotTransform.SetParent(parent,false);
            mTargetTransform = new GameObject("MotionTargetTransform").transform;
            mTargetTransform.SetParent(mPivotTransform, false);

        }

        public void SetVisibleRangePercent(float min, float max)
        {
            mVisiblePercentMin = min;
            mVisiblePercentMax = max;
        }

        public void SetManualAnimate(bool manual)
        {
            if (manual == false && mManualAnimate == true)
            {
                // Leaving manual mode turns the manual percent into elapsed time, so timed
                // playback resumes from that point. For example, percent 0.4 with a duration of
                // 0.5 gives 0.2 seconds.
                mETime = mManualAnimatePercent * mDuration;
            }
            mManualAnimate = manual;
        }

        public void SetManualAnimatePercent(float percent)
        {
            // Marks the percent as fed this frame so that Update does not decay it.
            mManualAnimatePercent = percent;
            mManualUpdated = true;
        }

        public void Update(float dTime)
        {
            if (mManualAnimate == false)
            {
                // A timed run stops touching the target once mETime reaches mDuration. With a
                // duration of zero the test fails at once, so the target does not move and no
                // callback fires.
                if (mTarget != null && mETime < mDuration)
                {
                    bool animFinished = false;
                    mETime += dTime;
                    // Clamping to mDuration makes the last frame land exactly on the target.
                    if (mETime >= mDuration)
                    {
                        mETime = mDuration;
                        animFinished = true;
                    }
                    float percent = mETime / mDuration;
                    // Ease values at the halfway point: IN gives 1 minus cos 45 degrees, about
                    // 0.29; OUT gives sin 45 degrees, about 0.71; INOUT gives 0.5. NONE stays
                    // linear.
                    if (mEaseType == EaseType.IN)
                    {
                        float halfPI = Mathf.PI / 2;
                        percent = Mathf.Sin((-halfPI) + percent * halfPI) + 1.0f;
                    }
                    else if (mEaseType == EaseType.OUT)
                    {
                        float halfPI = Mathf.PI / 2;
                        percent = Mathf.Sin(percent * halfPI);
                    }
                    else if (mEaseType == EaseType.INOUT)
                    {
                        float halfPI = Mathf.PI / 2;
                        percent = Mathf.Sin((-halfPI) + percent * Mathf.PI) * 0.5f + 0.5f;
                    }
                    Vector3 pos = Vector3.Lerp(mStartPos, mTargetPos, percent);
                    Quaternion rot = Quaternion.Slerp(mStartRot, mTargetRot, percent);

                    // Only the pivot is posed. The follower's world pose then carries both the
                    // pivot's motion and any fixed offset set by PlayAnimWithPivot.
                    mPivotTransform.transform.localPosition = pos;
                    mPivotTransform.transform.localRotation =rot;

                    // This is a world-space copy, so the target's own parent does not matter at
                    // this step.
                    mTarget.transform.position = mTargetTransform.position;
                    mTarget.transform.rotation = mTargetTransform.rotation;

                    // SetupRotationAnim relies on this check to show an outgoing part only at the
                    // start of its run and an incoming part only at the end.
                    if (percent < mVisiblePercentMin || percent > mVisiblePercentMax)
                    {
                        mTarget.gameObject.SetActive(false);
                    }
                    else
                    {
                        mTarget.gameObject.SetActive(true);
                    }

                    if (animFinished)
                    {
                        // The callback runs before the target is reactivated. A run with no
                        // callback keeps the visibility set just above.
                        if (mAnimFinished != null)
                        {
                            mAnimFinished();
                            mTarget.gameObject.SetActive(true);
                        }
                    }
                }

            }
            else
            {                
                // With no percent fed this frame, progress decays by 0.1 per second toward 0, so a
                // released push slides back; 0.3 becomes 0.2 after one second. Manual mode applies
                // no ease and no visible range.
                if (mManualUpdated == false)
                {
                    mManualAnimatePercent -= (dTime * 0.1f);
                    if (mManualAnimatePercent <= 0.0f)
                    {
                        mManualAnimatePercent = 0.0f;
                    }
                }
                Vector3 pos = Vector3.Lerp(mStartPos, mTargetPos, mManualAnimatePercent);
                Quaternion rot = Quaternion.Slerp(mStartRot, mTargetRot, mManualAnimatePercent);

                mPivotTransform.transform.localPosition = pos;
                mPivotTransform.transform.localRotation = rot;

                mTarget.transform.position = mTargetTransform.position;
                mTarget.transform.rotation = mTargetTransform.rotation;
                // Cleared every frame, so the next frame decays unless SetManualAnimatePercent is
                // called again.
                mManualUpdated = false;
            }
           
        }

        /// <summary>
        /// Moves the target in a straight line from its local position to targetPos with the pivot
        /// unrotated, so during the run its world rotation is the pivot's. The target's local
        /// position is reused as the pivot's, which assumes the target's parent frame matches the
        /// parent given to the constructor.
        /// </summary>
        public void PlayAnim(EaseType easeType,Transform target, AnimFinished finishedDelegate, float duration,Vector3 targetPos)
        {
            
            mAnimFinished = finishedDelegate;
			mTarget = target;
			mTarget.gameObject.SetActive(true);

            mPivotTransform.localPosition = target.localPosition;
            mPivotTransform.localRotation = Quaternion.identity;

            mTargetTransform.localPosition = Vector3.zero;
            mTargetTransform.localRotation = Quaternion.identity;
            mETime = 0;
            mDuration = duration;
            mStartPos = target.localPosition;
            
            mTargetPos = targetPos;
            mStartRot = Quaternion.identity;
            mTargetRot = Quaternion.identity;
            mManualAnimate = false;
            mVisiblePercentMin = 0.0f;
            mVisiblePercentMax = 1.0f;

            mEaseType = easeType;
        }

        /// <summary>
        /// Works like PlayAnim but also slerps from the target's current local rotation to
        /// targetRot.
        /// </summary>
        public void PlayAnimWithRotation(EaseType easeType, Transform target, AnimFinished finishedDelegate, float duration, Vector3 targetPos, Quaternion targetRot)
        {
            mAnimFinished = finishedDelegate;
            mTarget = target;
            mTarget.gameObject.SetActive(true);

            mPivotTransform.localPosition = target.localPosition;
            mPivotTransform.localRotation = target.localRotation;

            mTargetTransform.localPosition = Vector3.zero;
            mTargetTransform.localRotation = Quaternion.identity;
            mETime = 0;
            mDuration = duration;
            mStartPos = target.localPosition;
            mTargetPos = targetPos;
            mStartRot = target.localRotation;
            mTargetRot = targetRot;
            mManualAnimate = false;
            mVisiblePercentMin = 0.0f;
            mVisiblePercentMax = 1.0f;

            mEaseType = easeType;
        }

        /// <summary>
        /// Orbits the target around a point offset by pivot from it. The pivot transform stays in
        /// place and turns from identity to rotation, while the follower sits at minus pivot with
        /// the target's rotation. For example, a target at the origin with pivot (0,0,2) and a 90
        /// degree Y turn swings along a quarter circle of radius 2 to (-2,0,2).
        /// </summary>
        public void PlayAnimWithPivot(EaseType easeType, Transform target, AnimFinished finishedDelegate, float duration, Vector3 pivot, Quaternion rotation)
        {
            mAnimFinished = finishedDelegate;
            mTarget = target;
            mTarget.gameObject.SetActive(true);

            mPivotTransform.localPosition = target.localPosition + pivot;
            mPivotTransform.localRotation = Quaternion.identity;

            mTargetTransform.localPosition = -pivot;
            mTargetTransform.localRotation = target.localRotation;

            mETime = 0;
            mDuration = duration;
            mStartPos = target.localPosition + pivot;
            mTargetPos = target.localPosition + pivot;
            mStartRot = Quaternion.identity;
            mTargetRot = rotation;
            mManualAnimate = false;
            mVisiblePercentMin = 0.0f;
            mVisiblePercentMax = 1.0f;

            mEaseType = easeType;         
        }

        public bool IsActive()
        {
            // True only for a timed run with time left. Manual mode and an animation that was
            // never played both report false.
            return (mManualAnimate == false && mTarget != null && mETime < mDuration);
        }
    }
    /// <summary>
    /// Owns one GameObject. Destroy removes it, and Unity destroys its children along with it.
    /// </summary>
    public class BaseHolder
    {
        public GameObject mHolder;
        protected Transform mSceneParent;

        public BaseHolder()
        {            
        }

        public virtual void Destroy()
        {
            if (mHolder != null)
            {
                GameObject.Destroy(mHolder);
            }
        }
    }

    /// <summary>
    /// Pooled container for one part object. The free list links holders through mNext, and each
    /// holder carries whichever part the last SetAs call loaded.
    /// </summary>
    public class PartHolder : BaseHolder
    {
        private BladeLayer mTop;
        private BladeDisk mMiddle;
        private BladeDriver mBottom;
        /// <summary>
        /// Set from the top layer's CounterSpin; the middle and bottom setters clear it.
        /// ChooseBladeAnimator.Update reads it from the current top.
        /// </summary>
        public bool mCounterSpin;
        private Material mMaterial;
        public BladePart mPart;
        public BladePartId mPartId;
        public PartHolder mNext;
        private Quaternion mLocalRotation = Quaternion.identity;
        public PartHolder(Transform sceneParent, string name)
        {
            mSceneParent = sceneParent;
            mHolder = new GameObject(name);
            mHolder.transform.SetParent(mSceneParent, false);
        }

        /// <summary>
        /// Clears any previous part, loads the top object from BladeManager, parents it into this
        /// holder and places the holder at the separated top position under the scene parent. The
        /// position is copied, so later changes to kTopPosVec do not move it.
        /// </summary>
        public void SetAsTopPart(BladePartId id,bool isLocal)
        {
            Clear();
            mPartId = id;
            mTop = BladeManager.Instance.GetBladeTopObj(id).GetComponent<BladeLayer>();
            mPart = mTop;
            SetupPart(isLocal);
            mHolder.transform.SetParent(mSceneParent, false);
			mHolder.transform.localPosition = new Vector3(kTopPosVec.x, kTopPosVec.y, kTopPosVec.z);
            mCounterSpin = mTop.CounterSpin;

			SetRotation(mHolder.transform, mLocalRotation);
        }

        /// <summary>
        /// Same steps as SetAsTopPart, for a middle disk at the separated middle position.
        /// </summary>
        public void SetAsMiddlePart(BladePartId id,bool isLocal)
        {
            Clear();
            mPartId = id;
            mMiddle = BladeManager.Instance.GetBladeMiddleObj(id).GetComponent<BladeDisk>();
            mPart = mMiddle;
            SetupPart(isLocal);
            mHolder.transform.SetParent(mSceneParent, false);
			mHolder.transform.localPosition = new Vector3(kMiddlePosVec.x, kMiddlePosVec.y, kMiddlePosVec.z);
            mCounterSpin = false;
			SetRotation(mHolder.transform, mLocalRotation);
        }


        /// <summary>
        /// Same steps as SetAsTopPart, for a bottom driver at the separated bottom position.
        /// </summary>
        public void SetAsBottomPart(BladePartId id, bool isLocal)
        {
            Clear();
            mPartId = id;
            mBottom = BladeManager.Instance.GetBladeBottomObj(id).GetComponent<BladeDriver>();
            mPart = mBottom;
            SetupPart(isLocal);
			mHolder.transform.SetParent(mSceneParent, false);
			mHolder.transform.localPosition = new Vector3(kBottomPosVec.x, kBottomPosVec.y, kBottomPosVec.z);
            mCounterSpin = false;
			SetRotation(mHolder.transform, mLocalRotation);
        }

        /// <summary>
        /// Detaching before Destroy removes the part from the holder's hierarchy at once, because
        /// Destroy runs at the end of the frame. The holder then returns to the scene parent at the
        /// origin. With no part loaded, only the rotation is reset.
        /// </summary>
        public void Clear()
        {
            if (mPart != null)
            {
                mPartId = null;
                mPart.transform.parent = null;
                GameObject.Destroy(mPart.gameObject);
                mPart = null;
                mTop = null;
                mMiddle = null;
                mBottom = null;
				mHolder.transform.SetParent(mSceneParent, false);
				mHolder.transform.localPosition = Vector3.zero;
            }
			mLocalRotation = Quaternion.identity;
        }

        /// <summary>
        /// Spins the part object inside the holder, not the holder itself, so the spin combines
        /// with any MotionAnim that is moving the holder.
        /// </summary>
        public void Update(float dTime, float glowValue)
        {
            if (mPart != null)
            {
	            SetRotation(mPart.transform, mLocalRotation);
            }
        }

        private void SetupPart(bool isLocal)
        {
            // The level comes from save data only for the local player's parts.
            if (isLocal == true)
            {
                mPart.SetLevel(PlayerSaveDataManager.Instance.GetBladePartLevel(mPart.GetBladePartId()));
            }
           
            // The part sits at the holder's origin with no rotation, so before spin the holder's
            // pose is the part's pose.
            mPart.transform.SetParent(mHolder.transform, false);
            mPart.transform.localPosition = Vector3.zero;
            mPart.transform.localRotation = Quaternion.identity;
            // Searches the first MeshRenderer's materials for a name containing TopPlastic or
            // BottomPlastic and stops at the first match.
            MeshRenderer[] renderers = mPart.gameObject.GetComponentsInChildren<MeshRenderer>();
            if (renderers.Length > 0)
            {
                for (int i = 0; i < renderers[0].materials.Length; i++)
                {
                    if (renderers[0].materials[i].name.Contains("TopPlastic"))
                    {
                        mMaterial = renderers[0].materials[i];
                        return;
                    }
                    else if (renderers[0].materials[i].name.Contains("BottomPlastic"))
                    {
                        mMaterial = renderers[0].materials[i];
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Writes glowValue to the material's _Brightness property when a matching material was
        /// found.
        /// </summary>
        private void UpdateGlow(float glowValue)
        {
            if (mMaterial != null)
            {
                mMaterial.SetFloat("_Brightness", glowValue);
            }
        }
    }

    /// <summary>
    /// One assembled blade. It has settled slots for the three parts, incoming slots that are
    /// filled during a swap, one MotionAnim per slot and one for the whole blade. Three-part steps
    /// register the same callback on three animations and count the calls in mAnimCount.
    /// </summary>
    public class BladeHolder : BaseHolder
    {
        public PartHolder mTop;
        public PartHolder mNextTop;
        public PartHolder mMiddle;
        public PartHolder mNextMiddle;
        public PartHolder mBottom;
        public PartHolder mNextBottom;
        /// <summary>
        /// Starts as Fused. Separate and fuse calls move it through the other states by way of
        /// completion callbacks.
        /// </summary>
        public BladeAnimationState mAnimState = BladeAnimationState.Fused;
        /// <summary>
        /// Fused local positions from GetFusedPositions, recomputed by CreateBlade and FuseBlade.
        /// </summary>
        private Vector3 mTopFusedPos;
        private Vector3 mMiddleFusedPos;
        private Vector3 mBottomFusedPos;
        private ChooseBladeAnimator mChooseBladeAnimator;
		private AnimationStyle mAnimStyle = AnimationStyle.VERTICAL;

		//Animations
        private MotionAnim mTopAnim;
        private MotionAnim mNextTopAnim;
        private MotionAnim mMiddleAnim;
        private MotionAnim mNextMiddleAnim;
        private MotionAnim mBottomAnim;
        private MotionAnim mNextBottomAnim;

        private MotionAnim mBladeMotion;
        /// <summary>
        /// Counts completion callbacks for the current three-part step; the step callbacks act once
        /// it passes 2.
        /// </summary>
        private int mAnimCount;
        /// <summary>
        /// Push direction per slot: 0 is idle, 1 is for x at or above zero and 2 is for negative x.
        /// PushBlade and PushTop both use mPushStateTop.
        /// </summary>
        private int mPushStateTop;
        private int mPushStateMiddle;
        private int mPushStateBottom;
        private Ripfire ripfire;
        // Use this for initialization
        public BladeHolder(ChooseBladeAnimator chooseBladeAnimator, Transform parent, string name)
        {
            mChooseBladeAnimator = chooseBladeAnimator;
            mSceneParent = parent;
            mHolder = new GameObject(name);

        	// Spark effect loaded from Resources and kept under the holder. It stays hidden until
        	// a blade whose bottom driver has RipFire is created or fused.
        	ripfire = GameObject.Instantiate(Resources.Load<Ripfire>("VFX/RipfireSparks"));
            ripfire.transform.SetParent(mHolder.transform, false);
			ripfire.gameObject.SetActive(false);

            mHolder.transform.SetParent(parent, false);
            mHolder.transform.localPosition = new Vector3(0, 0, 0);

            // Each MotionAnim creates its own pivot objects under parent, so all seven share the
            // scene parent's frame.
            mTopAnim = new MotionAnim(parent);
            mNextTopAnim = new MotionAnim(parent);
            mMiddleAnim = new MotionAnim(parent);
            mNextMiddleAnim = new MotionAnim(parent);
            mBottomAnim = new MotionAnim(parent);
            mNextBottomAnim = new MotionAnim(parent);
            mBladeMotion = new MotionAnim(parent);
        }

		public void SetAnimationStyle(AnimationStyle animStyle)
		{
			mAnimStyle = animStyle;
		}
		
        /// <summary>
        /// Returns any previous parts to the pool, parents the three new holders under this blade
        /// and snaps them to their fused positions, so the blade appears assembled with no
        /// animation.
        /// </summary>
        public void CreateBlade(PartHolder top, PartHolder middle, PartHolder bottom)
        {
            Clear();    
            mTop = top;
            mMiddle = middle;
            mBottom = bottom;
            mTop.mHolder.transform.SetParent(mHolder.transform,false);
            mMiddle.mHolder.transform.SetParent(mHolder.transform,false);
            mBottom.mHolder.transform.SetParent(mHolder.transform,false);

            mHolder.transform.localRotation =  Quaternion.identity;
            
            // Must follow the assignments above, because it reads the three new parts.
            GetFusedPositions();

            mAnimState = BladeAnimationState.Fused;
            mTop.mHolder.transform.gameObject.SetActive(true);
            mTop.mHolder.transform.localPosition = mTopFusedPos;
            mTop.mHolder.transform.localRotation = Quaternion.identity;
            mMiddle.mHolder.transform.gameObject.SetActive(true);
            mMiddle.mHolder.transform.localPosition = mMiddleFusedPos;
            mMiddle.mHolder.transform.localRotation = Quaternion.identity;
            mBottom.mHolder.transform.gameObject.SetActive(true);
            mBottom.mHolder.transform.localPosition = mBottomFusedPos;
            mBottom.mHolder.transform.localRotation = Quaternion.identity;
            
			// Sparks show only when the bottom part is a BladeDriver with RipFire; their color
			// comes from that driver.
			BladeDriver driver = mBottom.mPart as BladeDriver;
			if(driver != null && driver.RipFire)
			{
				ripfire.gameObject.SetActive(true);
				ripfire.SetColor(driver.RipfireColor);
			}
			else
			{
				ripfire.gameObject.SetActive(false);
			}
        }

        public void MoveBlade(bool clockwise, bool inView)
        {
            // Swings the whole blade around a pivot at kMotionHolderRadius. With inView true it
            // animates out from its current spot; with inView false it comes in from the side to
            // that spot. Only the top push state is reset, and that is the one PushBlade uses.
            mPushStateTop = 0;
            
            if (inView == true)
            {
                SetupRotationAnim(mHolder.transform, null, ChooseBladeAnimator.kMotionHolderRadius, clockwise, mBladeMotion, null, RotationFinished,Vector3.zero,Vector3.zero);
            }
            else
            {
                SetupRotationAnim(null, mHolder.transform, ChooseBladeAnimator.kMotionHolderRadius, clockwise, null, mBladeMotion, RotationFinished,Vector3.zero,Vector3.zero);
            }
        }

        public void PushBlade(float x)
        {
            Push(x, ref  mPushStateTop, mBladeMotion, mHolder.transform);
        }

        /// <summary>
        /// With instant true, the old top goes straight back to the pool and the new holder stays
        /// where SetAsTopPart placed it. Otherwise the new top is set up as the incoming part, and
        /// NextTopRotationFinished settles it when its swing ends.
        /// </summary>
        public void ShowNextTop(PartHolder top, bool clockwise, bool instant)
        {
            if (instant == true)
            {
                mChooseBladeAnimator.ReturnPartHolder(mTop);
                mTop = top;
                mNextTop = null;
            }
            else
            {
                mNextTop = top;
                mNextTop.mHolder.transform.SetParent(mSceneParent,false);
                // The incoming part starts with the outgoing one's rotation. SetupRotationAnim
                // then pre-turns it 90 degrees so that the swing brings it back.
                mNextTop.mHolder.transform.localRotation = mTop.mHolder.transform.localRotation;
                Vector3 currentTopOffset = Vector3.zero;
                Vector3 nextTopOffset = Vector3.zero;
				// Vertical offsets let parts of different heights end up centred. The horizontal
				// style leaves both offsets at zero.
				if (mAnimStyle == AnimationStyle.VERTICAL)
				{
					currentTopOffset = GetVerticalOffset(mTop.mPart);
                   	nextTopOffset = GetVerticalOffset(mNextTop.mPart); 
				}
              

                SetupRotationAnim(mTop.mHolder.transform, mNextTop.mHolder.transform, ChooseBladeAnimator.kMotionHolderRadius, clockwise, mTopAnim, mNextTopAnim, NextTopRotationFinished,currentTopOffset,nextTopOffset);
            }
        }
        public void PushTop(float x)
        {
            Push(x, ref  mPushStateTop, mTopAnim, mTop.mHolder.transform);
        }
        /// <summary>
        /// Same flow as ShowNextTop, for the middle slot.
        /// </summary>
        public void ShowNextMiddle(PartHolder middle, bool clockwise, bool instant)
        {
            if (instant == true)
            {
                mChooseBladeAnimator.ReturnPartHolder(mMiddle);
                mMiddle = middle;
                mNextMiddle = null;
            }
            else
            {
                mNextMiddle = middle;
                mNextMiddle.mHolder.transform.SetParent(mSceneParent, false);
                mNextMiddle.mHolder.transform.localRotation = mMiddle.mHolder.transform.localRotation;
                Vector3 currentMiddleOffset = Vector3.zero;
                Vector3 nextMiddleOffset = Vector3.zero;
				if (mAnimStyle == AnimationStyle.VERTICAL)
				{
					currentMiddleOffset = GetVerticalOffset(mMiddle.mPart);
                	nextMiddleOffset = GetVerticalOffset(mNextMiddle.mPart);
				}
                SetupRotationAnim(mMiddle.mHolder.transform, mNextMiddle.mHolder.transform, ChooseBladeAnimator.kMotionHolderRadius, clockwise, mMiddleAnim, mNextMiddleAnim, NextMiddleRotationFinished, currentMiddleOffset, nextMiddleOffset);
            }
        }

        /// <summary>
        /// Returns a Y shift that puts the part's mid-height 0.1 above the holder origin: minus the
        /// midpoint of the bounds, plus 0.1, plus another 0.03 for a RipFire disk. For example,
        /// TopBound 0.4 and BottomBound 0 give -0.4 + 0.2 + 0.1 = -0.1.
        /// </summary>
        private Vector3 GetVerticalOffset(BladePart bladePart)
        {
            float topBound = bladePart.TopBound;
            float bottomBound = bladePart.BottomBound;
            float height = topBound - bottomBound;
            float disc = 0;
            if (bladePart is BladeDisk && bladePart.RipFire)
            {
                disc = 0.03f;
            }

            return new Vector3(0, -topBound + (height / 2) + 0.1f + disc, 0);

        }
        public void PushMiddle(float x)
        {
            Push(x, ref  mPushStateMiddle, mMiddleAnim, mMiddle.mHolder.transform);
        }

        /// <summary>
        /// Same flow as ShowNextTop, for the bottom slot.
        /// </summary>
        public void ShowNextBottom(PartHolder bottom, bool clockwise, bool instant)
        {
            if (instant == true)
            {
                mChooseBladeAnimator.ReturnPartHolder(mBottom);
                mBottom = bottom;
                mNextBottom = null;
            }
            else
            {
                mNextBottom = bottom;
                mNextBottom.mHolder.transform.SetParent(mSceneParent, false);
                mNextBottom.mHolder.transform.localRotation = mBottom.mHolder.transform.localRotation;
                Vector3 currentBottomOffset = Vector3.zero;
                Vector3 nextBottomOffset = Vector3.zero;
				if (mAnimStyle == AnimationStyle.VERTICAL)
				{
					currentBottomOffset = GetVerticalOffset(mBottom.mPart);
               		nextBottomOffset = GetVerticalOffset(mNextBottom.mPart);
				}
                SetupRotationAnim(mBottom.mHolder.transform, mNextBottom.mHolder.transform, ChooseBladeAnimator.kMotionHolderRadius, clockwise, mBottomAnim, mNextBottomAnim, NextBottomRotationFinished, currentBottomOffset, nextBottomOffset);
            }
        }

        public void PushBottom(float x)
        {
            Push(x, ref  mPushStateBottom, mBottomAnim, mBottom.mHolder.transform);
        }

        public bool IsMoving()
        {
            // Reports whole-blade motion only, not the motion of individual parts.
            return mBladeMotion.IsActive();
        }

        public bool IsTopMoving()
        {
            return mTopAnim.IsActive();
        }
        public bool IsMiddleMoving()
        {
            return mMiddleAnim.IsActive();
        }
        public bool IsBottomMoving()
        {
            return mBottomAnim.IsActive();
        }

        /// <summary>
        /// Returns all six slots to the pool, destroying their part objects, and sets every push
        /// state back to idle.
        /// </summary>
        public void Clear()
        {
            mPushStateTop = mPushStateMiddle = mPushStateBottom = 0;
            if (mTop != null)
            {
                mChooseBladeAnimator.ReturnPartHolder(mTop);
                mTop = null;
            }
            if (mMiddle != null)
            {
                mChooseBladeAnimator.ReturnPartHolder(mMiddle);
                mMiddle = null;
            }
            if (mBottom != null)
            {
                mChooseBladeAnimator.ReturnPartHolder(mBottom);
                mBottom = null;
            }
            if (mNextTop != null)
            {
                mChooseBladeAnimator.ReturnPartHolder(mNextTop);
                mNextTop = null;
            }
            if (mNextMiddle != null)
            {
                mChooseBladeAnimator.ReturnPartHolder(mNextMiddle);
                mNextMiddle = null;
            }
            if (mNextBottom != null)
            {
                mChooseBladeAnimator.ReturnPartHolder(mNextBottom);
                mNextBottom = null;
            }
        }

        /// <summary>
        /// Recomputes fused positions from the current parts. In the vertical style it plays one
        /// linear 0.25 second move to them. In the horizontal style it starts a chain: a 0.25
        /// second eased move to the fuse-ready points with rotation cleared, a 0.0625 second move
        /// to those same points, a 0.125 second dip to 0.05 below the fused positions, and a 0.025
        /// second eased settle onto them.
        /// </summary>
        public void FuseBlade()
        {
            GetFusedPositions();
             
            // Push states go back to idle, and the Play calls below also take each animation out
            // of manual mode.
            mPushStateTop = mPushStateMiddle = mPushStateBottom = 0;
			if (mAnimStyle == AnimationStyle.HORIZONTAL)
			{
				// Each step in the chain resets mAnimCount, so its callback starts the next step
				// on the third part's finish.
				mAnimState = BladeAnimationState.WaitingForFuse;
	            mAnimCount = 0;
				mTopAnim.PlayAnimWithRotation(MotionAnim.EaseType.INOUT, mTop.mHolder.transform,PrepareForFusePauseFinished,ChooseBladeAnimator.kJoinAnimationLen,ChooseBladeAnimator.kFuseReadyTopPosVec, Quaternion.identity);
	            mMiddleAnim.PlayAnimWithRotation(MotionAnim.EaseType.INOUT, mMiddle.mHolder.transform, PrepareForFusePauseFinished, ChooseBladeAnimator.kJoinAnimationLen, ChooseBladeAnimator.kFuseReadyMiddlePosVec, Quaternion.identity);
	            mBottomAnim.PlayAnimWithRotation(MotionAnim.EaseType.INOUT, mBottom.mHolder.transform, PrepareForFusePauseFinished, ChooseBladeAnimator.kJoinAnimationLen, ChooseBladeAnimator.kFuseReadyBottomPosVec, Quaternion.identity);
			}
			else
			{
				mAnimState = BladeAnimationState.Fusing;
	            mAnimCount = 0;
	            mTopAnim.PlayAnim(MotionAnim.EaseType.NONE, mTop.mHolder.transform, FuseFinished, ChooseBladeAnimator.kJoinAnimationLen, mTopFusedPos);
	            mMiddleAnim.PlayAnim(MotionAnim.EaseType.NONE, mMiddle.mHolder.transform, FuseFinished, ChooseBladeAnimator.kJoinAnimationLen, mMiddleFusedPos);
	            mBottomAnim.PlayAnim(MotionAnim.EaseType.NONE, mBottom.mHolder.transform, FuseFinished, ChooseBladeAnimator.kJoinAnimationLen, mBottomFusedPos);
			}
        }

        public void SeparateBlade()
        {
			// Sparks turn off at once. The parts then move linearly over kJoinAnimationLen to
			// their separated positions and rotations, and SeparateFinished reparents them when
			// mAnimCount passes 2.
			ripfire.gameObject.SetActive(false);
            mPushStateTop = mPushStateMiddle = mPushStateBottom = 0;
            mAnimState = BladeAnimationState.Separating;
			// In VERTICAL style the targets are copies of the shared static targets, shifted by
			// each part's vertical offset before the animations below read them.
			Vector3 topPos = ChooseBladeAnimator.kTopPosVec;
			Vector3 middlePos = ChooseBladeAnimator.kMiddlePosVec;
			Vector3 bottomPos = ChooseBladeAnimator.kBottomPosVec;
			if (mAnimStyle == AnimationStyle.VERTICAL)
			{
				topPos = ChooseBladeAnimator.kTopPosVec + GetVerticalOffset(mTop.mPart);
				middlePos = ChooseBladeAnimator.kMiddlePosVec + GetVerticalOffset(mMiddle.mPart); ;
				bottomPos = ChooseBladeAnimator.kBottomPosVec + GetVerticalOffset(mBottom.mPart); ;
			}
			mTopAnim.PlayAnimWithRotation(MotionAnim.EaseType.NONE, mTop.mHolder.transform, SeparateFinished, ChooseBladeAnimator.kJoinAnimationLen, topPos, ChooseBladeAnimator.kTopSeparatedRot);
            mMiddleAnim.PlayAnimWithRotation(MotionAnim.EaseType.NONE, mMiddle.mHolder.transform, SeparateFinished, ChooseBladeAnimator.kJoinAnimationLen, middlePos, ChooseBladeAnimator.kMiddleSeparatedRot);
            mBottomAnim.PlayAnimWithRotation(MotionAnim.EaseType.NONE, mBottom.mHolder.transform, SeparateFinished, ChooseBladeAnimator.kJoinAnimationLen, bottomPos, ChooseBladeAnimator.kBottomSeparatedRot);
        }

        public void Update(float dTime)
        {
            // Does nothing until a blade has been created. The motions run first and pose the part
            // holders, then the spin calls turn the part objects inside them.
            if (mTop != null)
            {
                mBladeMotion.Update(dTime);
                mTopAnim.Update(dTime);
                mNextTopAnim.Update(dTime);
                mMiddleAnim.Update(dTime);
                mNextMiddleAnim.Update(dTime);
                mBottomAnim.Update(dTime);
                mNextBottomAnim.Update(dTime);
                if (mTop != null)
                {
                    mTop.Update(dTime, 0);
                }
                if (mMiddle != null)
                {
                    mMiddle.Update(dTime, 0);
                }
                if (mBottom != null)
                {
                    mBottom.Update(dTime, 0);
                }
                if (mNextTop != null)
                {
                    mNextTop.Update(dTime, 0);
                }
                if (mNextMiddle != null)
                {
                    mNextMiddle.Update(dTime, 0);
                }
                if (mNextBottom != null)
                {
                    mNextBottom.Update(dTime, 0);
                }

            }
        }

        public BladeAnimationState GetAnimationState()
        {
            return mAnimState;
        }

        /// <summary>
        /// Drives a motion by hand from a drag amount x. The sign picks the direction, and progress
        /// is |x| times 0.0005, so x = -400 gives 0.2 counterclockwise and x = 2000 reaches the
        /// end.
        /// </summary>
        public void Push(float x, ref  int state, MotionAnim motion, Transform transform)
        {
            bool clockwise = true;
            int dir = 1;
            if (x < 0)
            {
                dir = 2;
                clockwise = false;
            }
            // A reversal while a push is held clears the state, sets mBladeMotion's manual percent
            // to zero and returns. The next call starts the new direction.
            if (state!=0 && state!=dir)
            {
                mBladeMotion.SetManualAnimatePercent(0);
                state = 0;
                return;
            }
            
            if (state != dir)
            {
                // SetManualAnimate must follow this call, because the Play call inside it turns
                // manual mode off. Manual updates skip the visible range, so the part stays shown
                // while it is pushed.
                SetupRotationAnim(transform, null, ChooseBladeAnimator.kMotionHolderRadius, clockwise, motion, null, null,Vector3.zero,Vector3.zero);
                motion.SetManualAnimate(true);
                motion.SetManualAnimatePercent(Mathf.Abs(x) * 0.0005f);
                state = dir;
            }
            else
            {                
                motion.SetManualAnimatePercent(Mathf.Abs(x) * 0.0005f);
            }
        }


        private void GetFusedPositions()
        {
            Vector3 topPos = Vector3.zero;
            Vector3 middlePos = Vector3.zero;
            Vector3 bottomPos = Vector3.zero;
            
            // ModelComponent.GetPositions fills the three positions by ref from the part
            // transforms; adding the zero vector leaves them unchanged.
            ModelComponent.GetPositions(mTop.mPart.transform,mMiddle.mPart.transform,mBottom.mPart.transform,ref topPos,ref middlePos,ref bottomPos);
            
            Vector3 newPos = new Vector3(0, 0, 0);
            mTopFusedPos = newPos + topPos;
            mMiddleFusedPos = newPos + middlePos;
            mBottomFusedPos = newPos + bottomPos;

        }


        /// <summary>
        /// Sets up a 90 degree swing about Y for an outgoing transform, an incoming one or both,
        /// each lasting 0.5 seconds. Either transform may be null when its animation is null. The
        /// finished callback goes to the incoming side when there is one, and otherwise to the
        /// outgoing side.
        /// </summary>
        private void SetupRotationAnim(Transform currentTransform, Transform nextTransform, float pivotDist, bool clockwise, MotionAnim currentAnim, MotionAnim nextAnim, MotionAnim.AnimFinished finishedDelegate, Vector3 currentTransformVerticalOffset, Vector3 nextTransformVerticalOffset)
        {
            Quaternion rotation;
            rotation = new Quaternion();
            Quaternion nextRotation;
            nextRotation = new Quaternion();
            if (clockwise == true)
            {
                rotation.eulerAngles = new Vector3(0, 90, 0);
                nextRotation.eulerAngles = new Vector3(0, -90, 0);

            }
            else
            {
                rotation.eulerAngles = new Vector3(0, -90, 0);
                nextRotation.eulerAngles = new Vector3(0, 90, 0);
            }

            // Both sides share one world pivot, placed kMotionHolderRadius ahead of the outgoing
            // transform.
            Vector3 rotationPivot = GetRotationPivot(pivotDist, clockwise, true);

            if (currentAnim != null)
            {
                currentTransform.gameObject.SetActive(true);
                if (nextAnim == null)
                {
                    currentAnim.PlayAnimWithPivot(MotionAnim.EaseType.NONE, currentTransform, finishedDelegate, 0.5f, rotationPivot,rotation);

                }
                else
                {
                    currentAnim.PlayAnimWithPivot(MotionAnim.EaseType.NONE, currentTransform, null, 0.5f, rotationPivot,rotation);

                }
                // The outgoing side is shown only for the first 10 percent of the swing. When it
                // is paired with an incoming side it has no callback, so it stays hidden after the
                // run.
                currentAnim.SetVisibleRangePercent(-0.1f, 0.1f);
            }
            if (nextAnim != null)
            {
                nextTransform.gameObject.SetActive(true);
                Vector3 nextRotationPivot = GetRotationPivot(pivotDist, clockwise, false);
                if (currentTransform != null)
                {
                    // Places the incoming side so that its own pivot offset lands on the shared
                    // pivot. For example, clockwise with radius 2 and the outgoing part at the
                    // origin: the pivot is (0,0,2) and the incoming offset is (-2,0,0), so the
                    // incoming part starts at (2,0,2), swings 90 degrees and ends at the origin.
                    // Vertical offsets shift it by the height difference between the two parts.
                    nextTransform.localPosition = currentTransform.localPosition + rotationPivot - nextRotationPivot + nextTransformVerticalOffset - currentTransformVerticalOffset ;
                }
                else
                {
                    nextTransform.localPosition = rotationPivot - nextRotationPivot + nextTransformVerticalOffset - currentTransformVerticalOffset;
                }
                // Pre-turns the incoming part by the opposite 90 degrees so that the swing returns
                // it to its starting rotation.
                nextTransform.localRotation = nextRotation * nextTransform.localRotation;
                nextAnim.PlayAnimWithPivot(MotionAnim.EaseType.NONE, nextTransform, finishedDelegate, 0.5f, nextRotationPivot,rotation);
                // The incoming side is shown only for the last 10 percent of the swing.
                nextAnim.SetVisibleRangePercent(0.9f, 1.1f);      
            }
        }

        private Vector3 GetRotationPivot(float distance, bool clockwise, bool inView)
        {
            // In view, the pivot is straight ahead on z. Out of view, the value is the incoming
            // part's offset to the shared pivot, so when clockwise the incoming part starts on the
            // +x side of the pivot.
            if (inView == true)
            {
                return new Vector3(0, 0, distance);
            }
            else
            {
                if (clockwise == true)
                {
                    return new Vector3(-distance, 0, 0);
                }
                else
                {
                    return new Vector3(distance, 0, 0);
                }
            }
        }

        private void PrepareForFusePauseFinished()
        {
            // Runs on the third finish of the eased gather, then plays a short move to the same
            // fuse-ready points.
            mAnimCount++;
            if (mAnimCount > 2)
            {
                mAnimCount = 0;
                mTopAnim.PlayAnim(MotionAnim.EaseType.NONE, mTop.mHolder.transform, PrepareForFuseFinished, ChooseBladeAnimator.kJoinAnimationLen * 0.25f, ChooseBladeAnimator.kFuseReadyTopPosVec);
                mMiddleAnim.PlayAnim(MotionAnim.EaseType.NONE, mMiddle.mHolder.transform, PrepareForFuseFinished, ChooseBladeAnimator.kJoinAnimationLen * 0.25f, ChooseBladeAnimator.kFuseReadyMiddlePosVec);
                mBottomAnim.PlayAnim(MotionAnim.EaseType.NONE, mBottom.mHolder.transform, PrepareForFuseFinished, ChooseBladeAnimator.kJoinAnimationLen * 0.25f, ChooseBladeAnimator.kFuseReadyBottomPosVec);
                mAnimState = BladeAnimationState.Fusing;
            }
        }


        private void PrepareForFuseFinished()
        {
            // Runs on the third finish of the short move, then dips each part 0.05 below its fused
            // position with an INOUT ease over half of kJoinAnimationLen.
            mAnimCount++;
            if (mAnimCount > 2)
            {
                mAnimCount = 0;
                mTopAnim.PlayAnim(MotionAnim.EaseType.INOUT, mTop.mHolder.transform, FuseBounceUpFinished, ChooseBladeAnimator.kJoinAnimationLen * 0.5f, new Vector3(mTopFusedPos.x, mTopFusedPos.y - 0.05f, mTopFusedPos.z));
                mMiddleAnim.PlayAnim(MotionAnim.EaseType.INOUT, mMiddle.mHolder.transform, FuseBounceUpFinished, ChooseBladeAnimator.kJoinAnimationLen * 0.5f, new Vector3(mMiddleFusedPos.x, mMiddleFusedPos.y - 0.05f, mMiddleFusedPos.z));
                mBottomAnim.PlayAnim(MotionAnim.EaseType.INOUT, mBottom.mHolder.transform, FuseBounceUpFinished, ChooseBladeAnimator.kJoinAnimationLen * 0.5f, new Vector3(mBottomFusedPos.x, mBottomFusedPos.y - 0.05f, mBottomFusedPos.z));
                mAnimState = BladeAnimationState.Fusing;
            }
        }

        private void FuseBounceUpFinished()
        {
            // Runs on the third finish of the dip, then settles the parts onto their fused
            // positions with an IN ease over a tenth of kJoinAnimationLen, ending in FuseFinished.
            mAnimCount++;
            if (mAnimCount > 2)
            {
                mAnimCount = 0;
                mTopAnim.PlayAnim(MotionAnim.EaseType.IN, mTop.mHolder.transform, FuseFinished, ChooseBladeAnimator.kJoinAnimationLen * 0.1f, mTopFusedPos);
                mMiddleAnim.PlayAnim(MotionAnim.EaseType.IN, mMiddle.mHolder.transform, FuseFinished, ChooseBladeAnimator.kJoinAnimationLen * 0.1f, mMiddleFusedPos);
                mBottomAnim.PlayAnim(MotionAnim.EaseType.IN, mBottom.mHolder.transform, FuseFinished, ChooseBladeAnimator.kJoinAnimationLen * 0.1f, mBottomFusedPos);
                mAnimState = BladeAnimationState.Fusing;
            }
        }
        private void UnFusingFinished()
        {
            mAnimCount++;
            if (mAnimCount > 2)
            {
                mAnimCount = 0;
                mTopAnim.PlayAnim(MotionAnim.EaseType.NONE, mTop.mHolder.transform, SeparateFinished, ChooseBladeAnimator.kJoinAnimationLen, ChooseBladeAnimator.kTopPosVec);
                mMiddleAnim.PlayAnim(MotionAnim.EaseType.NONE, mMiddle.mHolder.transform, SeparateFinished, ChooseBladeAnimator.kJoinAnimationLen, ChooseBladeAnimator.kMiddlePosVec);
                mBottomAnim.PlayAnim(MotionAnim.EaseType.NONE, mBottom.mHolder.transform, SeparateFinished, ChooseBladeAnimator.kJoinAnimationLen, ChooseBladeAnimator.kBottomPosVec);
                mAnimState = BladeAnimationState.Separating;
            }
        }

        private void FuseFinished()
        {
            // Reparents the parts under the blade holder while keeping their world pose, so the
            // whole blade moves and spins as one. It then marks the blade Fused and shows sparks
            // for a RipFire driver.
            mAnimCount++;
            if (mAnimCount > 2)
            {
				mTop.mHolder.transform.SetParent(mHolder.transform, true);
                mMiddle.mHolder.transform.SetParent(mHolder.transform, true);
                mBottom.mHolder.transform.SetParent(mHolder.transform, true);
                mAnimState = BladeAnimationState.Fused;

				BladeDriver driver = mBottom.mPart as BladeDriver;
				if(driver != null && driver.RipFire)
				{
					ripfire.gameObject.SetActive(true);
					ripfire.SetColor(driver.RipfireColor);
				}
            }
        }

		private void SeparateFinished()
		{
			// Acts once mAnimCount passes 2. It reparents the parts to the scene parent with their
			// world pose kept and marks the blade Separated, which lets the ShowNext part swaps
			// run.
			mAnimCount++;
			if (mAnimCount > 2)
			{
				mTop.mHolder.transform.SetParent(mSceneParent.transform, true);
				mMiddle.mHolder.transform.SetParent(mSceneParent.transform, true);
				mBottom.mHolder.transform.SetParent(mSceneParent.transform, true);
				mAnimState = BladeAnimationState.Separated;
			}
		}

        /// <summary>
        /// Empty, but because it is not null, MotionAnim reactivates the blade holder when a
        /// MoveBlade swing ends.
        /// </summary>
        private void RotationFinished()
        {
        }

        private void NextTopRotationFinished()
        {
            // The incoming top becomes the settled one, and the outgoing holder goes back to the
            // pool with its part object destroyed.
            mChooseBladeAnimator.ReturnPartHolder(mTop);
            mTop = mNextTop;
            mNextTop = null;

        }

        private void NextMiddleRotationFinished()
        {
            // Same handover as NextTopRotationFinished, for the middle slot.
            mChooseBladeAnimator.ReturnPartHolder(mMiddle);
            mMiddle = mNextMiddle;
            mNextMiddle = null;
        }
        private void NextBottomRotationFinished()
        {
            // Same handover as NextTopRotationFinished, for the bottom slot.
            mChooseBladeAnimator.ReturnPartHolder(mBottom);
            mBottom = mNextBottom;
            mNextBottom = null;
        }

    }
    
    /// <summary>
    /// States that a BladeHolder reports through GetAnimationState. The ShowNext methods need
    /// Separated, and an animated ShowBlade needs Fused.
    /// </summary>
    public enum BladeAnimationState
    {
        WaitingForFuse,
        Fusing,
        Fused,
        StoppingRotation,
        UnFusing,
        Separating,  
        Separated
    }

}

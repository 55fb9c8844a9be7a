/*
 * Drives the blade selection room: it builds a list of blade descriptions (each a top, middle and
 * bottom part), shows the current one through a ChooseBladeAnimator, and lets touch drags and
 * Next/Prev calls cycle whole blades or single parts. Initialize must run first, because it
 * creates the animator, shaders, glow groups and description list that every other method indexes
 * with mCurrentSlot. When editing the player's own slots, part changes are written straight into
 * PlayerSaveDataManager, while the all-blades mode only changes the in-memory descriptions. Update
 * runs each frame to scale the blade, animate shader lighting and glow fades, finish fuse requests
 * queued by FuseBlade, and turn drags into pushes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChooseBlade : MonoBehaviour
{
	/// <summary>
	/// Callback that FuseBlade or Update invokes once the animator's fuse has actually been
	/// started.
	/// </summary>
	public delegate void FuseStartedDelegate();

	/// <summary>
	/// Eases one float from a start value to a target after a delay, holding the start value during
	/// the delay and snapping exactly to the target at the end.
	/// </summary>
	public class GlowAnim
	{
		/// <summary>
		/// Elapsed time; it starts negative by the delay so the ramp begins only once it passes
		/// zero.
		/// </summary>
		private float mTime;

		private float mStart;

		private float mTarget;

		private float mDuration;

		private float mValue;

		/// <summary>
		/// A new instance has mTime and mDuration both 0, so Update does nothing and Value stays 1
		/// until StartAnim is called.
		/// </summary>
		public GlowAnim()
		{
			mValue = 1f;
		}

		/// <summary>
		/// Starts from the caller's current value, so restarting mid-fade continues smoothly.
		/// Example: StartAnim(1, 0.15, 0.2, 0.05) sets mTime to -0.2 and mValue to 1.
		/// </summary>
		public void StartAnim(float current, float target, float delay, float duration)
		{
			mTime = 0f - delay;
			mStart = current;
			mTarget = target;
			mDuration = duration;
			mValue = current;
		}

		/// <summary>
		/// Once mTime reaches mDuration the animation is finished and further calls leave mValue
		/// untouched. Tracing the example with dTime 0.1: -0.1 and 0.0 keep the value at 1, and the
		/// third step reaches 0.1, which is at least 0.05, so the value snaps to 0.15.
		/// </summary>
		public void Update(float dTime)
		{
			if (mTime < mDuration)
			{
				mTime += dTime;
				if (!(mTime <= 0f))
				{
					if (mTime >= mDuration)
					{
						mValue = mTarget;
						return;
					}
					// Progress lies strictly between 0 and 1 here, because the cases at or below
					// zero and at or past the end are handled above.
					float progress = mTime / mDuration;
					mValue = Mathf.Lerp(mStart, mTarget, progress);
				}
			}
		}

		public float Value()
		{
			return mValue;
		}

		/// <summary>
		/// Overrides the value without changing the timing, so a finished animation keeps this
		/// value until StartAnim runs again.
		/// </summary>
		public void SetValue(float value)
		{
			mValue = value;
		}
	}

	[Header("RipFire Effects")]
	public BladeRoomRipFireFX ripFireFX;

	public const float kLightRotationSpeed = 60f;

	public const float kMonitorNoiseSpeed = 3.9567f;

	/// <summary>
	/// Used as the glow fade duration in PlayGlowAnim, that is 0.05 seconds per group.
	/// </summary>
	public const float kMaxNonSwipeDist = 0.05f;

	public Transform environtmentTransform;

	public Transform bladeTransform;

	public BeyLockerEnvironmentController Environment;

	public ParticleSystem FuseEmitter;

	/// <summary>
	/// Materials found by name in SetupGlowMaterials, one list per glow group; each group gets its
	/// brightness from the matching GlowAnim below.
	/// </summary>
	private List<Material> mGlow1;

	private List<Material> mGlow2;

	private List<Material> mGlow3;

	private List<Material> mGlow4;

	private List<Material> mGlow5;

	private GlowAnim mGlow1Anim;

	private GlowAnim mGlow2Anim;

	private GlowAnim mGlow3Anim;

	private GlowAnim mGlow4Anim;

	private GlowAnim mGlow5Anim;

	/// <summary>
	/// Set when a fuse cannot start at once; Update polls it until all part motion stops and then
	/// fuses.
	/// </summary>
	private bool mFuseRequested;

	/// <summary>
	/// Set by FuseBlade(true, ...); while it is set Update restores the parts saved in
	/// SeparateBlade before it allows the queued fuse to run.
	/// </summary>
	private bool mRevertForFuse;

	private ChooseBladeAnimator mBladeAnimator;

	private List<BladeDescription> mDescriptions;

	/// <summary>
	/// Player save slots ordered by their top part's sort name; used to step between slots when not
	/// in all-blades mode.
	/// </summary>
	private List<PlayerSaveDataManager.BladeSlot> mSortedBlades;

	/// <summary>
	/// Descriptions at or past this index count as locked; in all-blades mode it is the total
	/// number of configurations, including time-locked ones that were left out of the list.
	/// </summary>
	private int mNumUnlockedBladeSlots;

	/// <summary>
	/// Index into mDescriptions, not a save-slot index; GetCurrentSlot converts it back.
	/// </summary>
	private int mCurrentSlot;

	private Quaternion mLightOriginalRotation;

	private Color mLightOriginalColor;

	private float mLightRotation;

	/// <summary>
	/// Phase in radians of a sine used both for the shader brightness pulse and for the value
	/// passed to the animator in Update; it only advances while UpdateShaders finds both closest
	/// parts.
	/// </summary>
	private float mGlowAnim;

	private Shader mMetalLitShader;

	private Shader mGlowShader;

	private Shader mGlowLightShader;

	private Shader mPlasticShader;

	private Shader mSolidGlowShader;

	private List<Material> mMetalLitMaterials;

	private List<Material> mGlowMaterials;

	private List<Material> mSolidGlowMaterials;

	private List<Material> mPlasticMaterials;

	private BladeManager.BladeStats mCurrentBladeStats;

	private BladeManager.BladeStats mModifiedBladeStats;

	private bool mTouchDown;

	private Vector2 mTouchPosition;

	private bool mIsPlayerBlade = true;

	/// <summary>
	/// Part ids captured by SeparateBlade so that a reverting fuse can restore them.
	/// </summary>
	private BladePartId mOriginalTop;

	private BladePartId mOriginalMiddle;

	private BladePartId mOriginalBottom;

	/// <summary>
	/// Middle shown in place of the real middle while the selected top is a fused layer; see
	/// CheckForFused.
	/// </summary>
	public static readonly BladePartId PlaceholderMiddle = new BladePartId("Placeholder", 0, BladeManager.BladePartType.MIDDLE);

	private FuseStartedDelegate mFuseStartedDelegate;

	private bool mAllBlades;

	/// <summary>
	/// Holds the real middle while PlaceholderMiddle is shown, and is null when nothing is
	/// displaced.
	/// </summary>
	private BladePartId _displacedMiddle;

	/// <summary>
	/// Starts as the default color, so the first SetEnvironmentColor call with any other color is
	/// applied.
	/// </summary>
	private Color mCurrentColor;

	/// <summary>
	/// animStyle HORIZONTAL marks the player's blade; every other style does not. With allBlades
	/// set, a positive forceConfiguration selects that configuration's parts; otherwise the parts
	/// are shuffled randomly. Shaders, glow groups and the description list must be built before
	/// any index into mDescriptions below.
	/// </summary>
	public void Initialize(Transform parent, ChooseBladeAnimator.AnimationStyle animStyle, int currentSlot, bool allBlades = false, int forceConfiguration = 0)
	{
		mAllBlades = allBlades;
		mCurrentBladeStats = new BladeManager.BladeStats();
		mModifiedBladeStats = new BladeManager.BladeStats();
		mBladeAnimator = new ChooseBladeAnimator(parent);
		mDescriptions = new List<BladeDescription>();
		mSortedBlades = new List<PlayerSaveDataManager.BladeSlot>();
		if (animStyle == ChooseBladeAnimator.AnimationStyle.HORIZONTAL)
		{
			mIsPlayerBlade = true;
		}
		else
		{
			mIsPlayerBlade = false;
		}
		SetupShaders();
		SetupGlowMaterials();
		BuildConfigutationList(allBlades);
		if (allBlades)
		{
			if (forceConfiguration > 0)
			{
				BladeConfiguration bladeConfiguration = BladeManager.Instance.GetBladeConfiguration(forceConfiguration);
				if (bladeConfiguration != null)
				{
					// Swaps, one kind of part at a time, any part whose object name matches the
					// forced configuration into description 0, so the blade shown first carries
					// the configuration's layer, disk and driver.
					for (int i = 0; i < mDescriptions.Count; i++)
					{
						if (mDescriptions[i].Top.ObjectName == bladeConfiguration.Layer.gameObject.name)
						{
							BladePartId top = mDescriptions[0].Top;
							mDescriptions[0].Top = mDescriptions[i].Top;
							mDescriptions[i].Top = top;
						}
						if (mDescriptions[i].Middle.ObjectName == bladeConfiguration.Disk.gameObject.name)
						{
							BladePartId middle = mDescriptions[0].Middle;
							mDescriptions[0].Middle = mDescriptions[i].Middle;
							mDescriptions[i].Middle = middle;
						}
						if (mDescriptions[i].Bottom.ObjectName == bladeConfiguration.Driver.gameObject.name)
						{
							BladePartId bottom = mDescriptions[0].Bottom;
							mDescriptions[0].Bottom = mDescriptions[i].Bottom;
							mDescriptions[i].Bottom = bottom;
						}
					}
				}
			}
			else
			{
				// Random branch: for each description, its top is swapped with the top at one
				// random index, and its middle and bottom with the parts at a second random index.
				for (int j = 0; j < mDescriptions.Count; j++)
				{
					int count = mDescriptions.Count;
					int index = UnityEngine.Random.Range(0, count);
					BladePartId top2 = mDescriptions[j].Top;
					mDescriptions[j].Top = mDescriptions[index].Top;
					mDescriptions[index].Top = top2;
					index = UnityEngine.Random.Range(0, count);
					BladePartId middle2 = mDescriptions[j].Middle;
					mDescriptions[j].Middle = mDescriptions[index].Middle;
					mDescriptions[index].Middle = middle2;
					BladePartId bottom2 = mDescriptions[j].Bottom;
					mDescriptions[j].Bottom = mDescriptions[index].Bottom;
					mDescriptions[index].Bottom = bottom2;
				}
				// A new blade built from the parts that follow description 0's is inserted at the
				// front with levels 1, 1, 1, so the list grows by one and this new entry is shown
				// first.
				BladePartId nextTop = BladeManager.Instance.GetNextTop(mDescriptions[0].Top, true);
				BladePartId nextMiddle = BladeManager.Instance.GetNextMiddle(mDescriptions[0].Middle, true, false);
				BladePartId nextBottom = BladeManager.Instance.GetNextBottom(mDescriptions[0].Bottom, true);
				BladeDescription item = new BladeDescription(nextTop, nextMiddle, nextBottom, 1, 1, 1);
				mDescriptions.Insert(0, item);
			}
		}
		// If the first blade's bottom is a RipFire driver, the first RipFire middle found in the
		// list is swapped into description 0 so the pair matches. mDescriptions must not be empty
		// here, because index 0 is read without a check.
		if (BladeManager.Instance.GetBladeBottom(mDescriptions[0].Bottom).RipFire)
		{
			for (int k = 0; k < mDescriptions.Count; k++)
			{
				if (BladeManager.Instance.GetBladeMiddle(mDescriptions[k].Middle).RipFire)
				{
					BladePartId middle3 = mDescriptions[0].Middle;
					mDescriptions[0].Middle = mDescriptions[k].Middle;
					mDescriptions[k].Middle = middle3;
					break;
				}
			}
		}
		if (forceConfiguration > 0)
		{
			mCurrentSlot = 0;
		}
		else if (allBlades)
		{
			mCurrentSlot = 0;
		}
		else
		{
			// In the player's own mode the starting description is the one whose Id belongs to the
			// given save slot; the animator is not updated yet because ShowBlade runs just below.
			SetCurrentSlot(currentSlot, false);
		}
		mBladeAnimator.SetAnimStyle(animStyle);
		mBladeAnimator.ShowBlade(mDescriptions[mCurrentSlot].Top, mDescriptions[mCurrentSlot].Middle, mDescriptions[mCurrentSlot].Bottom, ChooseBladeAnimator.RotationDir.NONE, mCurrentBladeStats, mIsPlayerBlade);
		// DisableInput removes these handlers and the variant listeners below.
		InputManager.Instance.AddEventHandler(InputManager.InputEventType.SWIPEDLEFT, HandleLeftSwipe);
		InputManager.Instance.AddEventHandler(InputManager.InputEventType.SWIPEDRIGHT, HandleRightSwipe);
		InputManager.Instance.AddEventHandler(InputManager.InputEventType.TAPPED, HandleTap);
		BladeRoomModel.Instance.AddEventListener("bladeTopVariantChange", OnTopVariantChange);
		BladeRoomModel.Instance.AddEventListener("bladeMiddleVariantChange", OnMiddleVariantChange);
		BladeRoomModel.Instance.AddEventListener("bladeBottomVariantChange", OnBottomVariantChange);
	}

	public void DisableInput()
	{
		InputManager.Instance.RemoveEventHandler(HandleLeftSwipe);
		InputManager.Instance.RemoveEventHandler(HandleRightSwipe);
		InputManager.Instance.RemoveEventHandler(HandleTap);
		BladeRoomModel.Instance.RemoveEventListener("bladeTopVariantChange", OnTopVariantChange);
		BladeRoomModel.Instance.RemoveEventListener("bladeMiddleVariantChange", OnMiddleVariantChange);
		BladeRoomModel.Instance.RemoveEventListener("bladeBottomVariantChange", OnBottomVariantChange);
	}

	public void Destroy()
	{
		mBladeAnimator.Destroy();
	}

	/// <summary>
	/// Copies the animator's live part ids, which include variant changes, into both the
	/// description and the save slot, then refreshes that slot's thumbnail for both argument
	/// values.
	/// </summary>
	public void SaveCurrentBlade()
	{
		PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mTop = (mDescriptions[mCurrentSlot].Top = mBladeAnimator.GetCurrentTopPart().GetBladePartId());
		PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mMiddle = (mDescriptions[mCurrentSlot].Middle = mBladeAnimator.GetCurrentMiddlePart().GetBladePartId());
		PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mBottom = (mDescriptions[mCurrentSlot].Bottom = mBladeAnimator.GetCurrentBottomPart().GetBladePartId());
		BladeThumbManager.Instance.UpdateSlotThumb(PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot), true);
		BladeThumbManager.Instance.UpdateSlotThumb(PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot), false);
	}

	/// <summary>
	/// Always closes the RipFire effect and plays the assemble cue. Without reverting: if the parts
	/// are still and the blade is Separated, it fuses at once and calls the delegate; if any part
	/// is moving, the fuse is queued for Update; if the parts are still but the blade is not
	/// Separated, nothing happens and the delegate is never called. With reverting, the fuse is
	/// always queued behind the restore pass in Update.
	/// </summary>
	public void FuseBlade(bool revertChanges, FuseStartedDelegate fuseStartedDelegate)
	{
		if (ripFireFX != null)
		{
			ripFireFX.Close();
		}
		AudioManager.Instance.PlayCue("Audio/Cues/BladeRoom_Assemble", 0, true);
		if (!revertChanges)
		{
			if (!mBladeAnimator.IsTopMotionActive() && !mBladeAnimator.IsMiddleMotionActive() && !mBladeAnimator.IsBottomMotionActive())
			{
				if (mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Separated)
				{
					mBladeAnimator.FuseBlade();
					PlayGlowAnim(false);
					if (fuseStartedDelegate != null)
					{
						fuseStartedDelegate();
					}
				}
			}
			else
			{
				mFuseStartedDelegate = fuseStartedDelegate;
				mFuseRequested = true;
			}
		}
		else
		{
			mFuseStartedDelegate = fuseStartedDelegate;
			mRevertForFuse = true;
			mFuseRequested = true;
		}
	}

	/// <summary>
	/// Separates only when no part is moving, the blade is fused and the current description is
	/// unlocked. The current ids are saved first so a later reverting fuse can restore them, and
	/// the glow groups are then dimmed.
	/// </summary>
	public void SeparateBlade()
	{
		if (!mBladeAnimator.IsTopMotionActive() && !mBladeAnimator.IsMiddleMotionActive() && !mBladeAnimator.IsBottomMotionActive() && mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused && mCurrentSlot < mNumUnlockedBladeSlots)
		{
			mOriginalTop = mBladeAnimator.GetCurrentTopId();
			mOriginalMiddle = mBladeAnimator.GetCurrentMiddleId();
			mOriginalBottom = mBladeAnimator.GetCurrentBottomId();
			BladeDriver bladeBottom = BladeManager.Instance.GetBladeBottom(mOriginalBottom);
			mBladeAnimator.SeparateBlade(StartSeparate);
			if (ripFireFX != null && bladeBottom.RipFire)
			{
				ripFireFX.UpdateColors(bladeBottom.RipfireColor);
				ripFireFX.Open();
			}
			PlayGlowAnim(true);
		}
	}

	private void StartSeparate()
	{
		if (mBladeAnimator.GetAnimStyle() == ChooseBladeAnimator.AnimationStyle.HORIZONTAL)
		{
		}
	}

	public bool IsFused()
	{
		return mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused;
	}

	/// <summary>
	/// True when mCurrentSlot lies at or past mNumUnlockedBladeSlots.
	/// </summary>
	public bool IsCurrentBladeLocked()
	{
		if (mCurrentSlot >= mNumUnlockedBladeSlots)
		{
			return true;
		}
		return false;
	}

	public void GetNames(ref BladePartId top, ref BladePartId middle, ref BladePartId bottom)
	{
		top = mBladeAnimator.GetCurrentTopId();
		middle = mBladeAnimator.GetCurrentMiddleId();
		bottom = mBladeAnimator.GetCurrentBottomId();
	}

	/// <summary>
	/// Converts the current description's Id into a save-slot index through PlayerSaveDataManager.
	/// </summary>
	public int GetCurrentSlot()
	{
		return PlayerSaveDataManager.Instance.GetBladeSlotIndex(mDescriptions[mCurrentSlot].Id);
	}

	/// <summary>
	/// Picks the first description whose Id is listed in the slot's configuration ids. If the slot
	/// is null or nothing matches, it falls back to description 0.
	/// </summary>
	public void SetCurrentSlot(int slotIndex, bool updateAnimator)
	{
		PlayerSaveDataManager.BladeSlot bladeSlot = PlayerSaveDataManager.Instance.GetBladeSlot(slotIndex);
		mCurrentSlot = 0;
		if (bladeSlot != null)
		{
			List<int> mConfigurationIds = bladeSlot.mConfigurationIds;
			for (int i = 0; i < mDescriptions.Count; i++)
			{
				if (mConfigurationIds.Contains(mDescriptions[i].Id))
				{
					mCurrentSlot = i;
					break;
				}
			}
		}
		if (updateAnimator)
		{
			mBladeAnimator.ShowBlade(mDescriptions[mCurrentSlot].Top, mDescriptions[mCurrentSlot].Middle, mDescriptions[mCurrentSlot].Bottom, ChooseBladeAnimator.RotationDir.NONE, mCurrentBladeStats, mIsPlayerBlade);
		}
	}

	public void CloseRipFireFX()
	{
		if (ripFireFX != null)
		{
			ripFireFX.Close();
		}
	}

	public BladeDescription CurrentBlade()
	{
		return mDescriptions[mCurrentSlot];
	}

	private void SwitchBladeSFX()
	{
		AudioManager.Instance.PlayCue("Audio/Cues/BladeRoom_SwitchBlade", 0, true);
	}

	private void SwitchPartSFX()
	{
		AudioManager.Instance.PlayCue("Audio/Cues/BladeRoom_SwitchPart", 0, true);
	}

	private int GetNextSortedSlot()
	{
		return GetOffsetSortedSlot(mCurrentSlot, 1);
	}

	private int GetPrevSortedSlot()
	{
		return GetOffsetSortedSlot(mCurrentSlot, -1);
	}

	/// <summary>
	/// Finds the sorted position of the save slot whose mIndex equals the given index, steps it
	/// with wrap-around and returns that slot's mIndex. Example: with sorted mIndex order [2, 0, 1]
	/// and current 1, position 2 plus 1 wraps to 0, so it returns 2. If no slot matches, it wraps
	/// the raw index over mDescriptions instead.
	/// </summary>
	private int GetOffsetSortedSlot(int currentSlotIndex, int offset)
	{
		int sortedIndex = -1;
		for (int i = 0; i < mSortedBlades.Count; i++)
		{
			PlayerSaveDataManager.BladeSlot bladeSlot = mSortedBlades[i];
			if (bladeSlot.mIndex == currentSlotIndex)
			{
				sortedIndex = i;
				break;
			}
		}
		if (sortedIndex >= 0)
		{
			sortedIndex = OffsetIndexWithLooping(sortedIndex, offset, mSortedBlades.Count);
			return mSortedBlades[sortedIndex].mIndex;
		}
		return OffsetIndexWithLooping(currentSlotIndex, offset, mDescriptions.Count);
	}

	/// <summary>
	/// Wraps index + offset into the range 0 to count-1 by adding or subtracting count repeatedly,
	/// so offsets larger than count also work. Example: index 0, offset -1, count 5 gives 4. If
	/// count is zero or negative, the index is returned unchanged.
	/// </summary>
	private int OffsetIndexWithLooping(int index, int offset, int count)
	{
		if (count <= 0)
		{
			return index;
		}
		int wrapped;
		for (wrapped = index + offset; wrapped < 0; wrapped += count)
		{
		}
		for (; wrapped > count - 1; wrapped -= count)
		{
		}
		return wrapped;
	}

	/// <summary>
	/// Returns null and changes nothing while any animator motion is active. The all-blades mode
	/// steps through mDescriptions in order; the player mode steps through the slots in sort-name
	/// order.
	/// </summary>
	public BladeDescription NextBlade()
	{
		if (!mBladeAnimator.IsMotionActive())
		{
			SwitchBladeSFX();
			if (mAllBlades)
			{
				mCurrentSlot = OffsetIndexWithLooping(mCurrentSlot, 1, mDescriptions.Count);
			}
			else
			{
				mCurrentSlot = GetNextSortedSlot();
			}
			mBladeAnimator.ShowBlade(mDescriptions[mCurrentSlot].Top, mDescriptions[mCurrentSlot].Middle, mDescriptions[mCurrentSlot].Bottom, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, mCurrentBladeStats, mIsPlayerBlade);
			return mDescriptions[mCurrentSlot];
		}
		return null;
	}

	public BladeDescription PrevBlade()
	{
		if (!mBladeAnimator.IsMotionActive())
		{
			SwitchBladeSFX();
			if (mAllBlades)
			{
				mCurrentSlot = OffsetIndexWithLooping(mCurrentSlot, -1, mDescriptions.Count);
			}
			else
			{
				mCurrentSlot = GetPrevSortedSlot();
			}
			mBladeAnimator.ShowBlade(mDescriptions[mCurrentSlot].Top, mDescriptions[mCurrentSlot].Middle, mDescriptions[mCurrentSlot].Bottom, ChooseBladeAnimator.RotationDir.CLOCKWISE, mCurrentBladeStats, mIsPlayerBlade);
			return mDescriptions[mCurrentSlot];
		}
		return null;
	}

	/// <summary>
	/// When the newly chosen top is a fused layer, the real middle is stashed and the placeholder
	/// is shown. When the top is not a fused layer, the stashed middle, if any, is put back once
	/// and then cleared.
	/// </summary>
	private void CheckForFused()
	{
		if (BladeManager.Instance.GetBladeTop(mDescriptions[mCurrentSlot].Top).FusedLayer)
		{
			_displacedMiddle = mDescriptions[mCurrentSlot].Middle;
			mDescriptions[mCurrentSlot].Middle = PlaceholderMiddle;
			mBladeAnimator.ShowNextMiddle(PlaceholderMiddle, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade);
		}
		else if (_displacedMiddle != null)
		{
			mDescriptions[mCurrentSlot].Middle = _displacedMiddle;
			mBladeAnimator.ShowNextMiddle(_displacedMiddle, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade);
			_displacedMiddle = null;
		}
	}

	/// <summary>
	/// While the blade is fused, a top change switches the whole blade. While it is separated, it
	/// steps the top unless the top is already moving. In player mode the new top is written into
	/// the save slot at once.
	/// </summary>
	public void NextTop()
	{
		if (mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused)
		{
			NextBlade();
		}
		else if (mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Separated && !mBladeAnimator.IsTopMotionActive())
		{
			SwitchPartSFX();
			if (mAllBlades)
			{
				BladePartId nextTop = BladeManager.Instance.GetNextTop(mDescriptions[mCurrentSlot].Top, mAllBlades);
				mDescriptions[mCurrentSlot].Top = nextTop;
				mBladeAnimator.ShowNextTop(nextTop, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade);
				CheckForFused();
			}
			else
			{
				BladePartId nextTop2 = PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mTop;
				nextTop2 = BladeManager.Instance.GetNextTop(nextTop2, false);
				PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mTop = nextTop2;
				mDescriptions[mCurrentSlot].Top = nextTop2;
				mBladeAnimator.ShowNextTop(nextTop2, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade);
			}
		}
	}

	public void PrevTop()
	{
		if (mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused)
		{
			PrevBlade();
		}
		else if (mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Separated && !mBladeAnimator.IsTopMotionActive())
		{
			SwitchPartSFX();
			if (mAllBlades)
			{
				BladePartId prevTop = BladeManager.Instance.GetPrevTop(mDescriptions[mCurrentSlot].Top, mAllBlades);
				mDescriptions[mCurrentSlot].Top = prevTop;
				mBladeAnimator.ShowNextTop(prevTop, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, false, mIsPlayerBlade);
				CheckForFused();
			}
			else
			{
				BladePartId prevTop2 = PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mTop;
				prevTop2 = BladeManager.Instance.GetPrevTop(prevTop2, false);
				PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mTop = prevTop2;
				mDescriptions[mCurrentSlot].Top = prevTop2;
				mBladeAnimator.ShowNextTop(prevTop2, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, false, mIsPlayerBlade);
			}
		}
	}

	/// <summary>
	/// The current middle's RipFire flag is passed to GetNextMiddle. In player mode the save slot
	/// is updated only when the middle being left is not RipFire, although the description and the
	/// display always change.
	/// </summary>
	public void NextMiddle()
	{
		if (mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused)
		{
			NextBlade();
		}
		else if (mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Separated && !mBladeAnimator.IsMiddleMotionActive())
		{
			SwitchPartSFX();
			if (mAllBlades)
			{
				BladePartId nextMiddle = mDescriptions[mCurrentSlot].Middle;
				bool isRipfire = BladeManager.Instance.GetBladeMiddle(nextMiddle).RipFire;
				nextMiddle = BladeManager.Instance.GetNextMiddle(mDescriptions[mCurrentSlot].Middle, mAllBlades, isRipfire);
				mDescriptions[mCurrentSlot].Middle = nextMiddle;
				mBladeAnimator.ShowNextMiddle(nextMiddle, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade);
			}
			else
			{
				BladePartId bladePartId = mDescriptions[mCurrentSlot].Middle;
				bool isRipfire2 = BladeManager.Instance.GetBladeMiddle(bladePartId).RipFire;
				bladePartId = BladeManager.Instance.GetNextMiddle(bladePartId, false, isRipfire2);
				if (!isRipfire2)
				{
					PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mMiddle = bladePartId;
				}
				mDescriptions[mCurrentSlot].Middle = bladePartId;
				mBladeAnimator.ShowNextMiddle(bladePartId, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade);
			}
		}
	}

	public void PrevMiddle()
	{
		if (mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused)
		{
			PrevBlade();
		}
		else if (mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Separated && !mBladeAnimator.IsMiddleMotionActive())
		{
			SwitchPartSFX();
			if (mAllBlades)
			{
				BladePartId prevMiddle = mDescriptions[mCurrentSlot].Middle;
				bool isRipfire = BladeManager.Instance.GetBladeMiddle(prevMiddle).RipFire;
				prevMiddle = BladeManager.Instance.GetPrevMiddle(mDescriptions[mCurrentSlot].Middle, mAllBlades, isRipfire);
				mDescriptions[mCurrentSlot].Middle = prevMiddle;
				mBladeAnimator.ShowNextMiddle(prevMiddle, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, false, mIsPlayerBlade);
			}
			else
			{
				BladePartId bladePartId = mDescriptions[mCurrentSlot].Middle;
				bool isRipfire2 = BladeManager.Instance.GetBladeMiddle(bladePartId).RipFire;
				bladePartId = BladeManager.Instance.GetPrevMiddle(bladePartId, false, isRipfire2);
				if (!isRipfire2)
				{
					PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mMiddle = bladePartId;
				}
				mDescriptions[mCurrentSlot].Middle = bladePartId;
				mBladeAnimator.ShowNextMiddle(bladePartId, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, false, mIsPlayerBlade);
			}
		}
	}

	/// <summary>
	/// Compares the RipFire flag of the bottom before and after the step. Moving onto a RipFire
	/// bottom advances the middle with the RipFire flag set; moving off one advances it with the
	/// flag cleared. In player mode the RipFire effect is also opened, closed or recolored to match
	/// the new bottom.
	/// </summary>
	public void NextBottom()
	{
		if (mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused)
		{
			NextBlade();
		}
		else if (mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Separated && !mBladeAnimator.IsBottomMotionActive())
		{
			SwitchPartSFX();
			if (mAllBlades)
			{
				BladeDriver bladeBottom = BladeManager.Instance.GetBladeBottom(mDescriptions[mCurrentSlot].Bottom);
				bool ripFire = bladeBottom.RipFire;
				BladePartId nextBottom = BladeManager.Instance.GetNextBottom(mDescriptions[mCurrentSlot].Bottom, mAllBlades);
				bool ripFire2 = BladeManager.Instance.GetBladeBottom(nextBottom).RipFire;
				mDescriptions[mCurrentSlot].Bottom = nextBottom;
				mBladeAnimator.ShowNextBottom(nextBottom, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade);
				if (!ripFire && ripFire2)
				{
					BladePartId bladePartId = mDescriptions[mCurrentSlot].Middle;
					BladePartId nextMiddle = BladeManager.Instance.GetNextMiddle(bladePartId, mAllBlades, true);
					mDescriptions[mCurrentSlot].Middle = nextMiddle;
					mBladeAnimator.ShowNextMiddle(nextMiddle, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade);
				}
				if (ripFire && !ripFire2)
				{
					BladePartId bladePartId2 = mDescriptions[mCurrentSlot].Middle;
					BladePartId nextMiddle2 = BladeManager.Instance.GetNextMiddle(bladePartId2, mAllBlades, false);
					mDescriptions[mCurrentSlot].Middle = nextMiddle2;
					mBladeAnimator.ShowNextMiddle(nextMiddle2, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade);
				}
			}
			else
			{
				BladePartId bladePartId3 = PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mBottom;
				bool ripFire3 = BladeManager.Instance.GetBladeBottom(bladePartId3).RipFire;
				bladePartId3 = BladeManager.Instance.GetNextBottom(bladePartId3, false);
				bool ripFire4 = BladeManager.Instance.GetBladeBottom(bladePartId3).RipFire;
				PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mBottom = bladePartId3;
				mDescriptions[mCurrentSlot].Bottom = bladePartId3;
				mBladeAnimator.ShowNextBottom(bladePartId3, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade);
				if (!ripFire3 && ripFire4)
				{
					ripFireFX.UpdateColors(BladeManager.Instance.GetBladeBottom(bladePartId3).RipfireColor);
					ripFireFX.Open();
					BladePartId bladePartId4 = mDescriptions[mCurrentSlot].Middle;
					BladePartId nextMiddle3 = BladeManager.Instance.GetNextMiddle(bladePartId4, mAllBlades, true);
					mDescriptions[mCurrentSlot].Middle = nextMiddle3;
					mBladeAnimator.ShowNextMiddle(nextMiddle3, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade);
				}
				if (ripFire3 && !ripFire4)
				{
					ripFireFX.Close();
					// On leaving a RipFire bottom, the middle stored in the save slot is restored,
					// unless that stored middle is itself RipFire; in that case the next middle
					// with the RipFire flag cleared is shown.
					BladePartId bladePartId5 = PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mMiddle;
					if (BladeManager.Instance.GetBladeMiddle(bladePartId5).RipFire)
					{
						bladePartId5 = BladeManager.Instance.GetNextMiddle(mDescriptions[mCurrentSlot].Middle, mAllBlades, false);
					}
					mDescriptions[mCurrentSlot].Middle = bladePartId5;
					mBladeAnimator.ShowNextMiddle(bladePartId5, ChooseBladeAnimator.RotationDir.CLOCKWISE, false, mIsPlayerBlade);
				}
				if (ripFire3 && ripFire4)
				{
					ripFireFX.UpdateColors(BladeManager.Instance.GetBladeBottom(bladePartId3).RipfireColor);
				}
			}
		}
	}

	/// <summary>
	/// Mirrors NextBottom but steps backwards and rotates counterclockwise, using GetPrevMiddle for
	/// the middle changes.
	/// </summary>
	public void PrevBottom()
	{
		if (mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused)
		{
			PrevBlade();
		}
		else if (mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Separated && !mBladeAnimator.IsBottomMotionActive())
		{
			SwitchPartSFX();
			if (mAllBlades)
			{
				BladeDriver bladeBottom = BladeManager.Instance.GetBladeBottom(mDescriptions[mCurrentSlot].Bottom);
				bool ripFire = bladeBottom.RipFire;
				BladePartId prevBottom = BladeManager.Instance.GetPrevBottom(mDescriptions[mCurrentSlot].Bottom, mAllBlades);
				bool ripFire2 = BladeManager.Instance.GetBladeBottom(prevBottom).RipFire;
				mDescriptions[mCurrentSlot].Bottom = prevBottom;
				mBladeAnimator.ShowNextBottom(prevBottom, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, false, mIsPlayerBlade);
				if (!ripFire && ripFire2)
				{
					BladePartId bladePartId = mDescriptions[mCurrentSlot].Middle;
					BladePartId prevMiddle = BladeManager.Instance.GetPrevMiddle(bladePartId, true, true);
					mDescriptions[mCurrentSlot].Middle = prevMiddle;
					mBladeAnimator.ShowNextMiddle(prevMiddle, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, false, mIsPlayerBlade);
				}
				if (ripFire && !ripFire2)
				{
					BladePartId bladePartId2 = mDescriptions[mCurrentSlot].Middle;
					BladePartId prevMiddle2 = BladeManager.Instance.GetPrevMiddle(bladePartId2, mAllBlades, false);
					mDescriptions[mCurrentSlot].Middle = prevMiddle2;
					mBladeAnimator.ShowNextMiddle(prevMiddle2, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, false, mIsPlayerBlade);
				}
			}
			else
			{
				BladePartId bladePartId3 = PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mBottom;
				bool ripFire3 = BladeManager.Instance.GetBladeBottom(bladePartId3).RipFire;
				bladePartId3 = BladeManager.Instance.GetPrevBottom(bladePartId3, false);
				bool ripFire4 = BladeManager.Instance.GetBladeBottom(bladePartId3).RipFire;
				PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mBottom = bladePartId3;
				mDescriptions[mCurrentSlot].Bottom = bladePartId3;
				mBladeAnimator.ShowNextBottom(bladePartId3, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, false, mIsPlayerBlade);
				if (!ripFire3 && ripFire4)
				{
					ripFireFX.UpdateColors(BladeManager.Instance.GetBladeBottom(bladePartId3).RipfireColor);
					ripFireFX.Open();
					BladePartId bladePartId4 = mDescriptions[mCurrentSlot].Middle;
					BladePartId prevMiddle3 = BladeManager.Instance.GetPrevMiddle(bladePartId4, mAllBlades, true);
					mDescriptions[mCurrentSlot].Middle = prevMiddle3;
					mBladeAnimator.ShowNextMiddle(prevMiddle3, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, false, mIsPlayerBlade);
				}
				if (ripFire3 && !ripFire4)
				{
					ripFireFX.Close();
					BladePartId bladePartId5 = PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mMiddle;
					if (BladeManager.Instance.GetBladeMiddle(bladePartId5).RipFire)
					{
						bladePartId5 = BladeManager.Instance.GetPrevMiddle(mDescriptions[mCurrentSlot].Middle, mAllBlades, false);
					}
					mDescriptions[mCurrentSlot].Middle = bladePartId5;
					mBladeAnimator.ShowNextMiddle(bladePartId5, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, false, mIsPlayerBlade);
				}
				if (ripFire3 && ripFire4)
				{
					ripFireFX.UpdateColors(BladeManager.Instance.GetBladeBottom(bladePartId3).RipfireColor);
				}
			}
		}
	}

	public void GetCurrentStats(BladeManager.BladeStats stats)
	{
		mBladeAnimator.GetCurrentStats(stats);
	}

	public BladeLayer GetCurrentTop()
	{
		return (BladeLayer)mBladeAnimator.GetCurrentTopPart();
	}

	public BladeDisk GetCurrentMiddle()
	{
		return (BladeDisk)mBladeAnimator.GetCurrentMiddlePart();
	}

	public BladeDriver GetCurrentBottom()
	{
		return (BladeDriver)mBladeAnimator.GetCurrentBottomPart();
	}

	/// <summary>
	/// Blade scale shrinks as the screen gets wider. Example: 16:9 gives aspect 1.778 and scale
	/// 1.33739 - 0.40152 = 0.936; 4:3 gives 1.0363.
	/// </summary>
	private void Update()
	{
		float aspect = (float)Screen.width / Screen.height;
		float scale = 1.33739f - aspect * 0.225853f;
		bladeTransform.localScale = new Vector3(scale, scale, scale);
		UpdateShaders(Time.deltaTime);
		// The state is read before the animator update so that a change to Fused during this frame
		// can be detected below.
		bool wasFused = mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused;
		// The second argument moves between 1.0 and 2.5 with the same phase as the shader pulse.
		mBladeAnimator.Update(Time.deltaTime, 1.75f + Mathf.Sin(mGlowAnim) * 0.75f);
		if (!wasFused && mBladeAnimator.AnimationState == ChooseBladeAnimator.BladeAnimationState.Fused && FuseEmitter != null)
		{
			// Stopping before Play restarts the burst from the beginning even if it is still
			// running.
			FuseEmitter.Stop();
			FuseEmitter.Play();
		}
		if (mFuseRequested)
		{
			// Each frame, parts that are still and differ from the saved originals are sent back
			// and written into the save slot. The revert ends only when both the middle and the
			// bottom match, and the fuse itself runs on a later frame once no part is moving.
			if (mRevertForFuse)
			{
				if (mBladeAnimator.GetCurrentTopId().VariantId != mOriginalTop.VariantId)
				{
					// The top keeps its part and only gets its saved variant back, so it is not
					// checked for motion.
					mBladeAnimator.GetCurrentTopPart().SetVariant(mOriginalTop.VariantId);
				}
				if (!mBladeAnimator.IsMiddleMotionActive() && mBladeAnimator.GetCurrentMiddleId() != mOriginalMiddle)
				{
					PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mMiddle = mOriginalMiddle;
					mDescriptions[mCurrentSlot].Middle = mOriginalMiddle;
					mBladeAnimator.ShowNextMiddle(mOriginalMiddle, ChooseBladeAnimator.RotationDir.CLOCKWISE, mIsPlayerBlade, true);
				}
				if (!mBladeAnimator.IsBottomMotionActive() && mBladeAnimator.GetCurrentBottomId() != mOriginalBottom)
				{
					PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mBottom = mOriginalBottom;
					mDescriptions[mCurrentSlot].Bottom = mOriginalBottom;
					mBladeAnimator.ShowNextBottom(mOriginalBottom, ChooseBladeAnimator.RotationDir.COUNTERCLOCKWISE, mIsPlayerBlade, true);
				}
				if (mBladeAnimator.GetCurrentBottomId() == mOriginalBottom && mBladeAnimator.GetCurrentMiddleId() == mOriginalMiddle)
				{
					mRevertForFuse = false;
				}
			}
			else if (!mBladeAnimator.IsTopMotionActive() && !mBladeAnimator.IsMiddleMotionActive() && !mBladeAnimator.IsBottomMotionActive())
			{
				mBladeAnimator.FuseBlade();
				PlayGlowAnim(false);
				mFuseRequested = false;
				if (mFuseStartedDelegate != null)
				{
					mFuseStartedDelegate();
					mFuseStartedDelegate = null;
				}
			}
		}
		// Drags push parts only while nothing is animating. The fused state seen before this
		// frame's update decides whether the whole blade or a single part is pushed.
		if (InputManager.Instance.IsTouchActive() && !mBladeAnimator.IsMotionActive())
		{
			Vector2 pressedAt = InputManager.Instance.GetPressedLocation();
			Vector2 dragDelta = InputManager.Instance.GetAxisDeltaSincePressed();
			if (wasFused)
			{
				mBladeAnimator.PushBlade(dragDelta.x);
			}
			else if (mBladeAnimator.GetAnimStyle() == ChooseBladeAnimator.AnimationStyle.VERTICAL)
			{
				// Vertical style splits the screen into bands: at or above 65% of the height is
				// the top, at or below 35% is the bottom, and the rest is the middle. Example with
				// height 1000: y 700 is the top, 300 the bottom, 500 the middle.
				float middleY = Screen.height * 0.5f;
				float topBandOffset = Screen.height * 0.15f;
				float bottomBandOffset = Screen.height * -0.15f;
				if (pressedAt.y >= middleY + topBandOffset)
				{
					mBladeAnimator.PushTop(dragDelta.x);
				}
				else if (pressedAt.y <= middleY + bottomBandOffset)
				{
					mBladeAnimator.PushBottom(dragDelta.x);
				}
				else
				{
					mBladeAnimator.PushMiddle(dragDelta.x);
				}
			}
			else
			{
				// Horizontal style has no top band: the right half pushes the bottom and the left
				// half the middle.
				float middleX = Screen.width * 0.5f;
				if (pressedAt.x >= middleX)
				{
					mBladeAnimator.PushBottom(dragDelta.x);
				}
				else
				{
					mBladeAnimator.PushMiddle(dragDelta.x);
				}
			}
		}
	}

	/// <summary>
	/// Does nothing when the color is unchanged. Without contest data the contest color is black.
	/// When the blade is fused, all glow groups are reset to 0 and faded back up to 1 in sequence.
	/// </summary>
	public void SetEnvironmentColor(Color color, PromoConstestData contestData = null)
	{
		if (mCurrentColor != color)
		{
			mCurrentColor = color;
			Color contestColor = Color.black;
			if (contestData != null)
			{
				contestColor = contestData.ContestColor;
			}
			Environment.SetColor(color, contestColor);
			if (IsFused())
			{
				mGlow1Anim.SetValue(0f);
				mGlow2Anim.SetValue(0f);
				mGlow3Anim.SetValue(0f);
				mGlow4Anim.SetValue(0f);
				mGlow5Anim.SetValue(0f);
				PlayGlowAnim(false);
			}
		}
	}

	/// <summary>
	/// Variant events store the animator's current part id, including the variant, into the save
	/// slot at mCurrentSlot.
	/// </summary>
	private void OnTopVariantChange()
	{
		PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mTop = mBladeAnimator.GetCurrentTopPart().GetBladePartId();
	}

	private void OnMiddleVariantChange()
	{
		PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mMiddle = mBladeAnimator.GetCurrentMiddlePart().GetBladePartId();
	}

	private void OnBottomVariantChange()
	{
		PlayerSaveDataManager.Instance.GetBladeSlot(mCurrentSlot).mBottom = mBladeAnimator.GetCurrentBottomPart().GetBladePartId();
	}

	private void HandleLeftSwipe(Vector2 pos)
	{
	}

	private void HandleRightSwipe(Vector2 pos)
	{
	}

	private void HandleTap(Vector2 pos)
	{
		if (pos.y > Screen.height * 0.2f)
		{
		}
	}

	/// <summary>
	/// Uses the same screen bands as the drag handling in Update, mapping a swipe position to the
	/// Prev or Next call for that part; prev picks the Prev call.
	/// </summary>
	private void HandleSwipe(float x, float y, bool prev)
	{
		if (mBladeAnimator.GetAnimStyle() == ChooseBladeAnimator.AnimationStyle.VERTICAL)
		{
			float middleY = Screen.height * 0.5f;
			float topBandOffset = Screen.height * 0.15f;
			float bottomBandOffset = Screen.height * -0.15f;
			if (y >= middleY + topBandOffset)
			{
				if (prev)
				{
					PrevTop();
				}
				else
				{
					NextTop();
				}
			}
			else if (y <= middleY + bottomBandOffset)
			{
				if (prev)
				{
					PrevBottom();
				}
				else
				{
					NextBottom();
				}
			}
			else if (prev)
			{
				PrevMiddle();
			}
			else
			{
				NextMiddle();
			}
		}
		else
		{
			float middleX = Screen.width * 0.5f;
			if (x >= middleX)
			{
				if (prev)
				{
					PrevBottom();
				}
				else
				{
					NextBottom();
				}
			}
			else if (prev)
			{
				PrevMiddle();
			}
			else
			{
				NextMiddle();
			}
		}
	}

	public int GetCurrentBladeUnlockCost()
	{
		return mDescriptions[mCurrentSlot].UnlockCost;
	}

	/// <summary>
	/// Lighting and the brightness pulse are refreshed only when the animator reports both a
	/// closest top and a closest bottom; the five glow groups are advanced every frame regardless.
	/// </summary>
	private void UpdateShaders(float dTime)
	{
		BladePart closestTop = mBladeAnimator.GetClosestTop();
		BladePart closestBottom = mBladeAnimator.GetClosestBottom();
		if (closestTop != null && closestBottom != null)
		{
			// The phase advances 2 radians per second of TimingManager's delta, so the brightness
			// swings between 0.3 and 0.9 about every 3.14 seconds.
			mGlowAnim += TimingManager.Instance.GetUpdateDeltaTime() * 2f;
			float brightness = 0.6f + Mathf.Sin(mGlowAnim) * 0.3f;
			Vector4 lightPos = new Vector4(closestTop.transform.position.x, closestTop.transform.position.y, closestTop.transform.position.z, 0f);
			Color swatchColor = closestTop.GetSwatchColor();
			Color color = closestTop.GetSwatchColor();
			Vector4 lightPos2 = new Vector4(closestBottom.transform.position.x, closestBottom.transform.position.y, closestBottom.transform.position.z, 0f);
			Color mainColor = closestBottom.GetMainColor();
			closestBottom.GetReflectColor();
			for (int i = 0; i < mMetalLitMaterials.Count; i++)
			{
				mMetalLitMaterials[i].SetVector("_LightPos1", lightPos);
				// Light colors are scaled by brightness times 0.25. Example: at a brightness peak
				// of 0.9 the swatch color is multiplied by 0.225.
				mMetalLitMaterials[i].SetColor("_LightColor1", swatchColor * brightness * 0.25f);
				mMetalLitMaterials[i].SetVector("_LightPos2", lightPos2);
				mMetalLitMaterials[i].SetColor("_LightColor2", mainColor * brightness * 0.25f);
			}
			for (int j = 0; j < mGlowMaterials.Count; j++)
			{
				mGlowMaterials[j].SetFloat("_Brightness", brightness);
				mGlowMaterials[j].SetColor("_Color", swatchColor);
				mGlowMaterials[j].SetColor("_GlowColor", color);
			}
			for (int k = 0; k < mSolidGlowMaterials.Count; k++)
			{
				mSolidGlowMaterials[k].SetFloat("_Brightness", brightness);
				mSolidGlowMaterials[k].SetColor("_Color", swatchColor);
			}
		}
		UpdateGlowShaders(dTime, mGlow1Anim, mGlow1);
		UpdateGlowShaders(dTime, mGlow2Anim, mGlow2);
		UpdateGlowShaders(dTime, mGlow3Anim, mGlow3);
		UpdateGlowShaders(dTime, mGlow4Anim, mGlow4);
		UpdateGlowShaders(dTime, mGlow5Anim, mGlow5);
	}

	/// <summary>
	/// The animation is advanced before its value is read, so the materials get this frame's
	/// brightness.
	/// </summary>
	private void UpdateGlowShaders(float dTime, GlowAnim anim, List<Material> materials)
	{
		anim.Update(dTime);
		for (int i = 0; i < materials.Count; i++)
		{
			materials[i].SetFloat("_Brightness", anim.Value());
		}
	}

	/// <summary>
	/// Gathers this object's child mesh materials by the shader they use, so UpdateShaders can set
	/// lighting parameters on them each frame. Glow and GlowLight materials share a single list.
	/// </summary>
	private void SetupShaders()
	{
		mMetalLitShader = Shader.Find("Red/MetalLit");
		mMetalLitMaterials = new List<Material>();
		MeshRenderer[] componentsInChildren = base.gameObject.GetComponentsInChildren<MeshRenderer>();
		MeshRenderer[] array = componentsInChildren;
		for (int i = 0; i < array.Length; i++)
		{
			for (int j = 0; j < array[i].materials.Length; j++)
			{
				if (array[i].materials[j].shader == mMetalLitShader)
				{
					mMetalLitMaterials.Add(array[i].materials[j]);
				}
			}
		}
		mGlowShader = Shader.Find("Red/Glow");
		mGlowLightShader = Shader.Find("Red/GlowLight");
		mGlowMaterials = new List<Material>();
		for (int k = 0; k < componentsInChildren.Length; k++)
		{
			for (int l = 0; l < componentsInChildren[k].materials.Length; l++)
			{
				if (componentsInChildren[k].materials[l].shader == mGlowShader || componentsInChildren[k].materials[l].shader == mGlowLightShader)
				{
					mGlowMaterials.Add(componentsInChildren[k].materials[l]);
				}
			}
		}
		mPlasticShader = Shader.Find("Red/ColoredPlastic");
		mPlasticMaterials = new List<Material>();
		for (int m = 0; m < componentsInChildren.Length; m++)
		{
			for (int n = 0; n < componentsInChildren[m].materials.Length; n++)
			{
				if (componentsInChildren[m].materials[n].shader == mPlasticShader)
				{
					mPlasticMaterials.Add(componentsInChildren[m].materials[n]);
				}
			}
		}
		mSolidGlowShader = Shader.Find("Red/SolidGlow");
		mSolidGlowMaterials = new List<Material>();
	}

	/// <summary>
	/// Starts all five glow groups from their current values toward 0.15 when dimming or 1
	/// otherwise. Each group waits 0.1 seconds longer than the one before and then fades over
	/// kMaxNonSwipeDist, so group 5 starts after 0.4 seconds and finishes at 0.45.
	/// </summary>
	private void PlayGlowAnim(bool dim)
	{
		if (dim)
		{
			mGlow1Anim.StartAnim(mGlow1Anim.Value(), 0.15f, 0f, kMaxNonSwipeDist);
			mGlow2Anim.StartAnim(mGlow2Anim.Value(), 0.15f, 0.1f, kMaxNonSwipeDist);
			mGlow3Anim.StartAnim(mGlow3Anim.Value(), 0.15f, 0.2f, kMaxNonSwipeDist);
			mGlow4Anim.StartAnim(mGlow4Anim.Value(), 0.15f, 0.3f, kMaxNonSwipeDist);
			mGlow5Anim.StartAnim(mGlow5Anim.Value(), 0.15f, 0.4f, kMaxNonSwipeDist);
		}
		else
		{
			mGlow1Anim.StartAnim(mGlow1Anim.Value(), 1f, 0f, kMaxNonSwipeDist);
			mGlow2Anim.StartAnim(mGlow2Anim.Value(), 1f, 0.1f, kMaxNonSwipeDist);
			mGlow3Anim.StartAnim(mGlow3Anim.Value(), 1f, 0.2f, kMaxNonSwipeDist);
			mGlow4Anim.StartAnim(mGlow4Anim.Value(), 1f, 0.3f, kMaxNonSwipeDist);
			mGlow5Anim.StartAnim(mGlow5Anim.Value(), 1f, 0.4f, kMaxNonSwipeDist);
		}
	}

	/// <summary>
	/// Sorts materials into glow groups by name substring. The first match in the order Glow1 to
	/// Glow5 wins, so a name containing both Glow1 and Glow3 joins group 1 only.
	/// </summary>
	private void SetupGlowMaterials()
	{
		mGlow1Anim = new GlowAnim();
		mGlow2Anim = new GlowAnim();
		mGlow3Anim = new GlowAnim();
		mGlow4Anim = new GlowAnim();
		mGlow5Anim = new GlowAnim();
		mGlow1 = new List<Material>();
		mGlow2 = new List<Material>();
		mGlow3 = new List<Material>();
		mGlow4 = new List<Material>();
		mGlow5 = new List<Material>();
		MeshRenderer[] componentsInChildren = base.gameObject.GetComponentsInChildren<MeshRenderer>();
		MeshRenderer[] array = componentsInChildren;
		foreach (MeshRenderer meshRenderer in array)
		{
			for (int j = 0; j < meshRenderer.materials.Length; j++)
			{
				if (meshRenderer.materials[j].name.Contains("Glow1"))
				{
					mGlow1.Add(meshRenderer.materials[j]);
				}
				else if (meshRenderer.materials[j].name.Contains("Glow2"))
				{
					mGlow2.Add(meshRenderer.materials[j]);
				}
				else if (meshRenderer.materials[j].name.Contains("Glow3"))
				{
					mGlow3.Add(meshRenderer.materials[j]);
				}
				else if (meshRenderer.materials[j].name.Contains("Glow4"))
				{
					mGlow4.Add(meshRenderer.materials[j]);
				}
				else if (meshRenderer.materials[j].name.Contains("Glow5"))
				{
					mGlow5.Add(meshRenderer.materials[j]);
				}
			}
		}
	}

	/// <summary>
	/// In all-blades mode, every configuration without a time-locked part is listed at part levels
	/// 0, and time-locked ones are listed only if the save data has unlocked them. In player mode,
	/// one description is listed per save slot, using the slot's part levels and the first
	/// configuration id, which needs each slot to have at least one id.
	/// </summary>
	private void BuildConfigutationList(bool allBlades)
	{
		mDescriptions.Clear();
		if (allBlades)
		{
			BladeConfiguration[] bladeConfigurations = BladeManager.Instance.GetBladeConfigurations();
			mNumUnlockedBladeSlots = bladeConfigurations.Length;
			int i = 0;
			for (int count = bladeConfigurations.Length; i < count; i++)
			{
				BladeDescription item = new BladeDescription(bladeConfigurations[i].GetTopPartId(), bladeConfigurations[i].GetMiddlePartId(), bladeConfigurations[i].GetBottomPartId(), 0, 0, 0);
				item.Id = bladeConfigurations[i].Id;
				item.UnlockCost = bladeConfigurations[i].UnlockCost;
				if (bladeConfigurations[i].Layer.TimeLocked || bladeConfigurations[i].Disk.TimeLocked || bladeConfigurations[i].Driver.TimeLocked)
				{
					if (PlayerSaveDataManager.Instance.IsConfigurationUnlocked(bladeConfigurations[i].Id))
					{
						mDescriptions.Add(item);
					}
				}
				else
				{
					mDescriptions.Add(item);
				}
			}
		}
		else
		{
			mNumUnlockedBladeSlots = PlayerSaveDataManager.Instance.mBladeSlots.Count;
			for (int j = 0; j < mNumUnlockedBladeSlots; j++)
			{
				BladeDescription item2 = new BladeDescription(PlayerSaveDataManager.Instance.mBladeSlots[j].mTop, PlayerSaveDataManager.Instance.mBladeSlots[j].mMiddle, PlayerSaveDataManager.Instance.mBladeSlots[j].mBottom, PlayerSaveDataManager.Instance.GetBladeSlotTopPartLevel(j), PlayerSaveDataManager.Instance.GetBladeSlotMiddlePartLevel(j), PlayerSaveDataManager.Instance.GetBladeSlotBottomPartLevel(j));
				item2.Id = PlayerSaveDataManager.Instance.mBladeSlots[j].mConfigurationIds[0];
				mDescriptions.Add(item2);
			}
			// Slots are ordered by their top's sort name, ignoring case; OrderBy is stable, so
			// slots with equal names keep their save order.
			mSortedBlades = PlayerSaveDataManager.Instance.mBladeSlots.OrderBy((PlayerSaveDataManager.BladeSlot slot) => BladeManager.Instance.GetBladeTop(slot.mTop).GetSortName(), StringComparer.OrdinalIgnoreCase).ToList();
		}
	}
}

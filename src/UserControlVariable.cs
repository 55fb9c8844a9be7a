/*
 * Holds a float made from a base value and temporary control values, clamped to a range. Each push
 * adds a timed ControlValue to a singly linked list and returns an id for early removal. Update
 * must run each frame: it advances every entry, unlinks expired ones and combines the rest by the
 * variable's type, unless an override is live. GetValue and the implicit float conversion return
 * the last Update's result.
 */
using UnityEngine;

public class UserControlVariable
{
	public enum VariableType
	{
		NEWEST,
		OLDEST,
		MAX,
		MIN,
		SUM,
	}
	
	public enum ValueEaseType
	{
		IMMEDIATE,
		QUICK,
		SLOW,
		IMMEDIATE_WITH_DECAY,
		OVERRIDE
	}
	
	/// <summary>
	/// A single timed contribution whose mCurrentValue follows mValue by its ease type over
	/// mDuration seconds. A negative duration holds the full value until it is popped.
	/// </summary>
	public class ControlValue
	{
		public float mValue;
		
		public float mCurrentValue;
		public float mTime;
		public float mDuration;
		
		public int mId;
		public ValueEaseType mEaseType;
		public ControlValue mNext;
		
		public ControlValue(int id, ValueEaseType easeType, float value, float duration)
		{
			mId = id;
			mTime = 0.0f;
			mEaseType = easeType;
			mDuration = duration;
			mValue = value;
			if ((easeType == ValueEaseType.IMMEDIATE)
				|| (easeType == ValueEaseType.IMMEDIATE_WITH_DECAY)
				|| (easeType == ValueEaseType.OVERRIDE))
			{
				mCurrentValue = value;
			}
			else
			{
				mCurrentValue = 0.0f;
			}
		}
		
		/// <summary>
		/// Returns false once the elapsed time reaches the duration, which tells the owner to
		/// unlink the entry.
		/// </summary>
		public bool Update( float dTime )
		{
			if (mDuration < 0.0f)
			{
				mCurrentValue = mValue;
				return true;
			}
			mTime += dTime;
			
			if (mTime >= mDuration)
			{
				return false;
			}
			
			if (mEaseType == ValueEaseType.IMMEDIATE_WITH_DECAY)
			{
				// Falls in a straight line from mValue toward zero, so halfway through an mValue
				// of 8 gives 4.
				float normValue = mTime / mDuration;
				mCurrentValue = mValue - (mValue * normValue);
			}
			else if (mEaseType == ValueEaseType.QUICK)
			{
				float normValue = mTime / mDuration;
				
				// QUICK ramps up over the first fifth and down over the last fifth. With mValue
				// 10, normValue 0.1 gives 5, 0.5 gives 10 and 0.9 gives 5.
				if (normValue < 0.2f)
				{
					mCurrentValue = (normValue * 5.0f) * mValue;
				}
				else if ((normValue > 0.8f) && (normValue < 1.0f))
				{
					mCurrentValue = mValue - ( (normValue - 0.8f) * 5.0f) * mValue;
				}
				else
				{
					mCurrentValue = mValue;
				}
			}
			else if (mEaseType == ValueEaseType.SLOW)
			{
				float normValue = mTime / mDuration;
				// SLOW follows half a sine wave and reaches mValue at the midpoint.
				mCurrentValue = Mathf.Sin( normValue * 3.1415927f ) * mValue;
			}
			// Note there is no case for OVERRIDE here since its value is set when it is
			// pushed, and replaces the value globally
			
			return true;
		}
	}
	
	VariableType mType;
	
	float mBaseValue;
	float mDefaultValue;

	float mCurrentValue;
	float mMin;
	float mMax;
	
	ControlValue mControlValues;
	
	UserControlVariable mNext;
	
	int mNextId;
	
	
	public UserControlVariable( VariableType type, float baseValue, float defaultValue, float min, float max)
	{
		mType = type;

		mBaseValue = baseValue;
		mDefaultValue = defaultValue;
		mCurrentValue = mBaseValue + defaultValue;
		mMin = min;
		mMax = max;
		
		mControlValues = null;
		mNextId = 0;
	}
	
	public static implicit operator float(UserControlVariable variable)
	{
		return variable.GetValue();	
	}
	
	public float GetValue()
	{
		return mCurrentValue;
	}

	public float GetDefaultValue()
	{
		return mDefaultValue;
	}

	public void SetDefaultValue(float value)
	{
		mDefaultValue = value;
	}

	public float GetBaseValue()
	{
		return mBaseValue;
	}
	
	public void SetBaseValue(float value)
	{
		mBaseValue = value;
	}

	public int PushControlValue(ValueEaseType easeType, float value, float duration)
	{
		ControlValue newControl = new ControlValue(mNextId, easeType, value, duration);
		mNextId++;	// Note - we will allow this to wrap, so we could end up with duplicates
		
		// New entries go to the head, so the list runs from newest to oldest and NEWEST reads the
		// head.
		newControl.mNext = mControlValues;
		mControlValues = newControl;
		
		return newControl.mId;
	}
	public int PushControlValue( float value, float duration )
	{
		return PushControlValue(ValueEaseType.IMMEDIATE, value, duration);
	}
	
	public int PushOverrideValue( float value, float duration )
	{
		return PushControlValue(ValueEaseType.OVERRIDE, value, duration);
	}
	
	/// <summary>
	/// Removes the first entry with this id. An unknown id leaves the list unchanged.
	/// </summary>
	public void PopControlValue(int id)
	{
		ControlValue previous = mControlValues;
		ControlValue current = mControlValues;
		
		while (current != null)
		{
			if (current.mId == id)
			{
				if (previous == current)
				{
					mControlValues = current.mNext;
					current = previous = mControlValues;
				}
				else
				{
					previous.mNext = current.mNext;
					current = (ControlValue) previous.mNext;
				}
				
				return;
			}
			else
			{
				previous = current;
				current = current.mNext;
			}
		}
	}
	
	public void Update( float dTime )
	{
		float maxValue = -999999;
		float minValue = 999999;
		float maxDeltaValue = -999999;
		
		// Default value until there is at least 1 value in the control value list
		float oldestValue = mDefaultValue;
		float sumPositiveValues = 0.0f;
		
		bool overrideValueFound = false;
		
		ControlValue previous = mControlValues;
		ControlValue current = mControlValues;
		
		while (current != null)
		{
			if (current.Update(dTime) == true)
			{		
				if (current.mCurrentValue > maxDeltaValue)
				{
					maxDeltaValue = current.mCurrentValue;
				}
				if (current.mCurrentValue < minValue)
				{
					minValue = current.mCurrentValue;
				}

				if (current.mEaseType == ValueEaseType.OVERRIDE)
				{
					if (current.mCurrentValue > maxValue)
					{
						maxValue = current.mCurrentValue;
					}
					overrideValueFound = true;
				}	
				// Because the list runs newest first, the last live entry visited is the oldest.
				oldestValue = current.mCurrentValue;
				// Every live value is added here, negative ones included.
				sumPositiveValues += current.mCurrentValue;
				previous = current;
				current = current.mNext;
			}
			else
			{
				// Switch here for removal
				if (previous == current)
				{
					mControlValues = current.mNext;
					current = previous = mControlValues;
				}
				else
				{
					previous.mNext = current.mNext;
					current = (ControlValue) previous.mNext;
				}
			}
		}

		// A live override sets the result directly, without the base, and the largest override
		// wins. Otherwise the type decides how live values add to the base. With base 1 and live
		// values 2 and 5, MAX gives 6, MIN gives 3 and SUM gives 8.
		if (mControlValues != null)
		{
			if (overrideValueFound == true)
			{
				mCurrentValue = maxValue;
			}
			else if (mType == VariableType.MAX)
			{
				mCurrentValue = mBaseValue + maxDeltaValue;
			}
			else if (mType == VariableType.MIN)
			{
				mCurrentValue = mBaseValue + minValue;
			}
			else if (mType == VariableType.NEWEST)
			{
				mCurrentValue = mBaseValue + mControlValues.mCurrentValue;
			}
			else if (mType == VariableType.OLDEST)
			{
				mCurrentValue = mBaseValue + oldestValue;
			}
			else if (mType == VariableType.SUM)
			{
				mCurrentValue = mBaseValue + sumPositiveValues;
			}
		}
		else
		{
			// With no live entries, including when all of them expired this frame, the default
			// value stands in for them.
			mCurrentValue = mBaseValue + mDefaultValue;
		}
		
		// The clamp comes last, so override values are clamped too.
		mCurrentValue = Mathf.Clamp( mCurrentValue, mMin, mMax );
	}
}

/*
 * Computes the x position for the next element to the right of a reference RectTransform, and
 * reports whether that rect has been laid out yet.
 */
using UnityEngine;

public class DynamicPositioner 
{
	#region MEMBER VARIABLES
	public bool isPositioned = false;
	private RectTransform lastRect;
	private float spacingX;
	private float spacingY;
	private Vector2 beginPosition;
	#endregion

	#region LIFECYCLE
	public DynamicPositioner(RectTransform lastRect, float spacingX = 0.0f, float spacingY = 0.0f)
	{
		this.lastRect = lastRect;
		this.spacingX = spacingX;
		this.spacingY = spacingY;
	}
	#endregion

	#region POSITION UPDATE
	public void Position()
	{
		if(lastRect.rect.width > 0f)
		{
			isPositioned = true;
		}
		else
		{
			isPositioned = false;
		}
	}
	
	public float GetPositionX()
	{
		// For example, x 10, width 100 and spacingX 5 give 115.
		return (lastRect.transform.localPosition.x + lastRect.rect.width + spacingX);
	}
	#endregion
}

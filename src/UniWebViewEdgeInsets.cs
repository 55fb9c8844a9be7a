using UnityEngine;

/// <summary>
/// This class defines the parameters used in UniWebView's insets property.
/// You can refer to the document of iOS' UIEdgeInsets to get the understanding about this struct.
/// The meaning of the eage inset parameters is same between them.
/// </summary>
[System.Serializable]
public class UniWebViewEdgeInsets {
	/// <summary>
	/// Value of top edge inset. This value makes sense only on iOS platform now.
	/// </summary>
	public int top;

	/// <summary>
	/// Value of left edge inset.
	/// </summary>
	public int left;

	/// <summary>
	/// Value of bottom edge inset. This value makes sense only on iOS platform now.
	/// </summary>
	public int bottom;

	/// <summary>
	/// Value of right edge inset.
	/// </summary>
	public int right;

	/// <summary>
	/// Initializes a new instance of the <see cref="UniWebViewEdgeInsets"/> class.
	/// </summary>
	/// <param name="aTop">
	/// Value of top inset.
	/// </param>
	/// <param name="aLeft">
	/// Value of top inset.
	/// </param>
	/// <param name="aBottom">
	/// Value of top inset.
	/// </param>
	/// <param name="aRight">
	/// Value of top inset.
	/// </param>
	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight) {
		// Arguments go top, left, bottom, right, the same order as the fields.
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}

	/// <summary>
	/// Compare if one view edge insets are same as another one, using == operator.
	/// </summary>
	/// <param name="inset1">
	/// Left side inset.
	/// </param>
	/// <param name="inset2">
	/// Right side insets.
	/// </param>
	public static bool operator == (UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2) {
		// Two null operands are equal; a null and a non-null operand are not.
		if (object.ReferenceEquals(inset1, null)) return object.ReferenceEquals(inset2, null);
		return inset1.Equals(inset2);
	}

	/// <summary>
	/// Compare if one view edge insets are different from another one, using != operator.
	/// </summary>
	/// <param name="inset1">
	/// Left side inset.
	/// </param>
	/// <param name="inset2">
	/// Right side insets.
	/// </param>
	public static bool operator != (UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2) {
		return !(inset1 == inset2);
	}

	/// <summary>
	/// Serves as a hash function for a <see cref="UniWebViewEdgeInsets"/> object.
	/// </summary>
	/// <returns>
	/// A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.
	/// </returns>
	public override int GetHashCode ()
	{
		// Equal insets always have equal sums, so this agrees with Equals. (1,2,3,4) and (4,3,2,1)
		// share hash 10. The fields are public, so changing one changes the hash of an instance
		// already in a hashed collection.
		return (top + left + bottom + right).GetHashCode();
	}

	/// <summary>
	/// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="UniWebViewEdgeInsets"/>.
	/// </summary>
	/// <param name="obj">
	/// The <see cref="System.Object"/> to compare with the current <see cref="UniWebViewEdgeInsets"/>.
	/// </param>
	/// <returns>
	/// <c>true</c> if the specified <see cref="System.Object"/> is equal to the current
	/// <see cref="UniWebViewEdgeInsets"/>; otherwise, <c>false</c>.
	/// </returns>
	public override bool Equals (object obj)
	{
		// An exact type match is required, so a subclass instance never equals a base instance.
		if (obj == null || GetType() != obj.GetType()) return false;
		
		UniWebViewEdgeInsets another = (UniWebViewEdgeInsets)obj;
		
		return (this.top == another.top && this.left == another.left && this.bottom == another.bottom && this.right == another.right);
	}
}

/*
 * Looks up a Vector3 of three counts in a fixed table of twenty entries, where the components at
 * index n add up to n + 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class HexLayoutUtility : MonoBehaviour {
	private static List<Vector3> rowLayouts = new List<Vector3> ()
	{
		new Vector3(0,1,0),
		new Vector3(0,2,0),
		new Vector3(1,2,0),
		new Vector3(0,4,0),
		new Vector3(2,3,0),
		new Vector3(1,2,3),
		new Vector3(2,3,2),
		new Vector3(3,2,3),
		new Vector3(2,3,4),
		new Vector3(3,4,3),
		new Vector3(2,5,4),
		new Vector3(3,4,5),
		new Vector3(4,5,4),
		new Vector3(3,6,5),
		new Vector3(4,5,6),
		new Vector3(5,6,5),
		new Vector3(4,7,6),
		new Vector3(5,6,7),
		new Vector3(6,7,6),
		new Vector3(7,6,7)
	};

	public static Vector3 GetRowLayout(int count)
	{
		// Valid counts are 0 to 19; 4 gives (2,3,0), which totals 5.
		return rowLayouts [count];
	}
}

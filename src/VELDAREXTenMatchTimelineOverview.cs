/*
 * Shows the full row of match results with no animation and no special treatment of the newest
 * match, and switches its container on or off.
 */
using UnityEngine;

public class VELDAREXTenMatchTimelineOverview : MonoBehaviour 
{
	public GameObject Container;
	public VELDAREXTenMatchTimelineRecord[] Battles;

	public void Reset()
	{
		foreach(VELDAREXTenMatchTimelineRecord battle in Battles)
		{
			battle.Reset();
		}
	}

	/// <summary>
	/// Every result, including the last one, is passed as not most recent, so each record shows its
	/// result at once.
	/// </summary>
	public void Init(System.Collections.Generic.List<int> battleHistory)
	{
		for(int counter = 0; counter < battleHistory.Count; ++counter)
		{
			Battles[counter].Init(battleHistory[counter], false);
		}
	}

	public void Close()
	{
		Container.SetActive(false);
	}

	public void Open()
	{
		Container.SetActive(true);
	}
}

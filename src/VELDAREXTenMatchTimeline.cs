/*
 * Shows a row of match records for a best-of-ten tournament and plays the reveal of the newest
 * result. Init shows every earlier result at once and keeps the last one back, moving the effect
 * container onto it. Open then reveals that result with animation, so Init must run with at least
 * one result before Open is called.
 */
using UnityEngine;

public class VELDAREXTenMatchTimeline : MonoBehaviour 
{
	public VELDAREXTenMatchTimelineRecord[] Matches;
	public GameObject MatchContainer;
	public GameObject FXContainer;

	public delegate void OnTimelineBuildoutComplete();
	public event OnTimelineBuildoutComplete OnComplete;

	private VELDAREXTenMatchTimelineRecord currentRecord;
	private int currentResult;

	/// <summary>
	/// Brings every record back to its empty state and removes leftover container animations so
	/// that the next reveal starts from scratch.
	/// </summary>
	public void Reset()
	{
		foreach(VELDAREXTenMatchTimelineRecord match in Matches)
		{
			match.Reset();
		}
		Destroy(MatchContainer.GetComponent<AnimateAnchoredPosition>());
		Destroy(MatchContainer.GetComponent<AnimateAlpha>());
	}

	/// <summary>
	/// Matches must have at least battleHistory.Count entries, or indexing throws; each result is
	/// -1, 0 or 1 as read by the record.
	/// </summary>
	public void Init(System.Collections.Generic.List<int> battleHistory)
	{
		for(int counter = 0; counter < battleHistory.Count; ++counter)
		{
			bool isMostRecent = (counter == battleHistory.Count-1);
			Matches[counter].Init(battleHistory[counter], isMostRecent);
			if(isMostRecent)
			{
				currentRecord = Matches[counter];
				currentResult = battleHistory[counter];
				// The effects are re-parented onto the newest record and zeroed so they sit
				// exactly on that slot.
				FXContainer.transform.SetParent(currentRecord.transform);
				FXContainer.transform.localPosition = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// currentRecord is set only by Init with a non-empty history, so calling this first would
	/// dereference null.
	/// </summary>
	public void Open()
	{
		currentRecord.SetResult(currentResult, true);
		FXContainer.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
		MatchContainer.SetActive(false);
	}
}

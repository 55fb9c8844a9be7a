/*
 * Builds matching requirement and reward schedules in which each tier grows by half again over the
 * one before, rounding requirements by size band and rewards up to multiples of 500.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementData{
	
	public int prevelence , baseBMPReward;
	public List<int> requirementSchedule;
	public List<int> rewardSchedule;
	
	public AchievementData(int prevelence , int baseBMPReward ){
		this.prevelence = prevelence;
		this.baseBMPReward = baseBMPReward;

		requirementSchedule = new List<int>();
		// Ten tiers, each multiplying by 1.5, with rounding up to 2s through 15, to 5s through 50
		// and to 25s above; 5 or less rounds to nearest. Starting at 10 gives 10, 16, 25, 35, 75.
		float perc = (float)prevelence;

		for(int i = 0; i < 10;++i){
			if(perc > 5 && perc <= 15) requirementSchedule.Add((int)Mathf.Ceil(perc/2)*2);
			else if(perc > 15 && perc <= 50) requirementSchedule.Add((int)Mathf.Ceil(perc/5)*5);
			else if(perc > 50) requirementSchedule.Add((int)Mathf.Ceil(perc/25)*25);
			else requirementSchedule.Add(Mathf.RoundToInt(perc));
			perc *= 1.5f;
		}

		rewardSchedule = new List<int>();
		float bmpReward = (float)baseBMPReward;
		for(int i = 0; i < 10;++i){
			// Base 1000 gives 1000, 1500, 2500 (2250 rounded up), 3500 (3375 rounded up).
			rewardSchedule.Add((int)Mathf.Ceil(bmpReward/500.0f)*500);
			bmpReward *= 1.5f;
		}


	}

	/// <summary>
	/// Stores the passed list itself, not a copy, and sizes the reward schedule to its count with
	/// the same 1.5 growth and 500 rounding.
	/// </summary>
	public AchievementData(List<int> requirementSchedule , int baseBMPReward){
		this.baseBMPReward = baseBMPReward;
		this.requirementSchedule = requirementSchedule;

		rewardSchedule = new List<int>();
		float bmpReward = baseBMPReward;
		for(int i = 0; i < requirementSchedule.Count;++i){
			rewardSchedule.Add((int)Mathf.Ceil(bmpReward/500)*500);
			bmpReward *= 1.5f;
		}
	}


}

/*
 * Shows the achievements screen: a vertical stack of standard achievement panels, a Beymaster
 * level meter and a weekly achievement panel. Enter subscribes to three manager events, then
 * builds the panels and initializes the meter and weekly panel. Exit kills the meter and
 * unsubscribes the same three handlers, so Enter and Exit must be paired or the handlers stay
 * attached. When a standard reward is collected, its panel slides out, the panels below it slide
 * up one slot, and a panel for the last active achievement is added at the bottom. Meter fill and
 * the weekly panel are refreshed by their own events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementsDialog : DialogController
{
	public RectTransform StandardAchievementContainer;

	public GameObject StandardAchievementPanelPrefab;

	public AchievementsBeymasterMeter BeymasterMeter;

	public WeeklyAchievementPanel WeeklyAchievementPanel;

	/// <summary>
	/// Holds the panels in display order. It is rebuilt on each Enter and kept in step with slot
	/// numbers as rewards are collected.
	/// </summary>
	private List<StandardAchievementPanel> standardAchievementPanels;

	public override void Enter()
	{
		base.Enter();
		AchievementManager.OnCollectAchievementReward += OnAchievementRewardCollected;
		BeymasterManager.Instance.OnCollectBeymasterPoints += OnBeymasterPointCollected;
		AchievementManager.OnWeeklyAchievementTimeComplete += OnWeeklyAchievementTimeComplete;
		BuildAchievements();
		BeymasterMeter.Init();
		Entered();
		WeeklyAchievementPanel.Init(AchievementManager.Instance.WeeklyAchievement, this);
		playerPanel.StoreButtonEnabled = false;
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		BeymasterMeter.Kill();
		AchievementManager.OnCollectAchievementReward -= OnAchievementRewardCollected;
		BeymasterManager.Instance.OnCollectBeymasterPoints -= OnBeymasterPointCollected;
		AchievementManager.OnWeeklyAchievementTimeComplete -= OnWeeklyAchievementTimeComplete;
		Exited();
	}

	public void Update()
	{
	}

	private void BuildAchievements()
	{
		standardAchievementPanels = new List<StandardAchievementPanel>();
		int slot = 0;
		// Panel slide-ins are staggered: slot 0 starts after 0.35 s, slot 1 after 0.45 s, and slot
		// 2 after 0.55 s.
		float baseDelay = 0.35f;
		foreach (BaseAchievement activeAchievement in AchievementManager.Instance.ActiveAchievements)
		{
			GameObject panelObject = UnityEngine.Object.Instantiate(StandardAchievementPanelPrefab);
			StandardAchievementPanel panel = panelObject.GetComponent<StandardAchievementPanel>();
			panelObject.transform.SetParent(StandardAchievementContainer);
			// Each slot sits 155 units below the previous one, so slot 2 is at y = -310.
			panelObject.transform.localPosition = new Vector3(0f, (float)slot * -155f, 0f);
			panelObject.transform.localScale = new Vector3(1f, 1f, 1f);
			panel.Init(activeAchievement, slot, this);
			panel.BuildSlide(baseDelay + (float)slot * 0.1f);
			slot++;
			standardAchievementPanels.Add(panel);
		}
	}

	public void OnBackButtonClick()
	{
		((AchievementsState)GameStateManager.Instance.GetCurrentState()).GoBack();
	}

	/// <summary>
	/// Returns false before BuildAchievements has run, because the list is still null then.
	/// </summary>
	public bool Animating
	{
		get
		{
			if (standardAchievementPanels != null)
			{
				for (int i = 0; i < standardAchievementPanels.Count; i++)
				{
					if (standardAchievementPanels[i].Animating)
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	public void ResortFXLayers()
	{
		BeymasterMeter.ResortFXLayers();
	}

	private void OnAchievementRewardCollected(BaseAchievement achievement)
	{
		// Weekly achievements have their own panel, so the standard list is left unchanged.
		if (achievement.IsWeekly)
		{
			return;
		}
		int removedSlot = 0;
		bool found = false;
		for (int i = 0; i < standardAchievementPanels.Count; i++)
		{
			if (standardAchievementPanels[i].Achievement == achievement)
			{
				standardAchievementPanels[i].CollectSlide();
				removedSlot = i;
				found = true;
				standardAchievementPanels.Remove(standardAchievementPanels[i]);
			}
		}
		if (!found)
		{
			return;
		}
		// The last entry of ActiveAchievements is used as the replacement for the collected
		// achievement.
		BaseAchievement newAchievement = AchievementManager.Instance.ActiveAchievements[AchievementManager.Instance.ActiveAchievements.Count - 1];
		float delay = 0.25f;
		// Panels below the removed one move up a slot, each starting 0.1 s after the previous one.
		// For example, removing slot 1 of 4 moves slots 2 and 3 with delays of 0.25 s and 0.35 s.
		for (int j = 0; j < standardAchievementPanels.Count; j++)
		{
			if (standardAchievementPanels[j].Slot > removedSlot)
			{
				standardAchievementPanels[j].AddSlide(delay);
				standardAchievementPanels[j].Slot--;
				delay += 0.1f;
			}
		}
		GameObject panelObject = UnityEngine.Object.Instantiate(StandardAchievementPanelPrefab);
		StandardAchievementPanel panel = panelObject.GetComponent<StandardAchievementPanel>();
		panelObject.transform.SetParent(StandardAchievementContainer);
		panelObject.transform.localPosition = new Vector3(0f, (float)AchievementManager.Instance.ActiveAchievements.Count * -155f, 0f);
		panelObject.transform.localScale = new Vector3(1f, 1f, 1f);
		panel.Init(newAchievement, AchievementManager.Instance.ActiveAchievements.Count - 1, this);
		// The new panel starts after the last moved panel, at 0.45 s in the example above.
		panel.AddSlide(delay);
		standardAchievementPanels.Add(panel);
	}

	private void OnBeymasterPointCollected(int value)
	{
		// The meter is set from BeymasterManager's overall level progress, not from the collected
		// value.
		float levelProgress = BeymasterManager.Instance.GetLevelProgress();
		BeymasterMeter.SetFill(levelProgress);
	}

	private void OnWeeklyAchievementTimeComplete()
	{
		// Turning the object off before Init and on after it makes Unity disable and re-enable it
		// around the switch to the new weekly achievement.
		WeeklyAchievementPanel.gameObject.SetActive(false);
		WeeklyAchievementPanel.Init(AchievementManager.Instance.WeeklyAchievement, this);
		WeeklyAchievementPanel.gameObject.SetActive(true);
	}
}

/*
 * Drives the battle history header, which has two tab buttons and three stat labels. Init stores
 * the dialog, hides the group through CanvasGroup alpha, tags and labels both tabs, and selects
 * the my-battles tab. Each frame, Update right-aligns the tabs and makes the group visible.
 * OnButtonClick moves the selection to the clicked tab and passes that tab's battle type to the
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BattleHistoryMainUI : MonoBehaviour 
{
	private BattleHistoryDialog battleHistory;
	[SerializeField]
	private BattleHistoryButton myBattlesButton;
	[SerializeField]
	private BattleHistoryButton spiritTrackButton;
	[SerializeField]
	private Text battleCountText;
	[SerializeField]
	private Text winPercentText;
	[SerializeField]
	private Text burstPercentText;

	private List<BattleHistoryButton> buttons;

	private string lastString = "last";
	private string battleStringMultiple = "battles";
	private string battleStringSingle = "battle";
	private string winString = "wins";
	private string burstString = "bursts";

	private string myBattlesString = "my battles";
	private string spiritTrackBattlesString = "spirit track battles";

	public void Init(BattleHistoryDialog battleHistory)
	{
		this.battleHistory = battleHistory;
		GetComponent<CanvasGroup>().alpha = 0;
		myBattlesButton.battleType = BattleHistoryType.MY_BATTLES;
		myBattlesButton.SetText(myBattlesString);
		spiritTrackButton.battleType = BattleHistoryType.SPIRIT_TRACK_BATTLES;
		spiritTrackButton.SetText(spiritTrackBattlesString);
		buttons = new List<BattleHistoryButton>();
		buttons.Add(myBattlesButton);
		buttons.Add(spiritTrackButton);
		DeSelectButtons();
		myBattlesButton.Select();
	}
	
	public void InitStats(int battleCount, int winPercent, int burstPercent)
	{
		// Counts of 0 or 1 show the singular text with no number, so 1 gives "LAST BATTLE" and 12
		// gives "LAST 12 BATTLES".
		if(battleCount > 1)
		{
			battleCountText.text = lastString + " " + battleCount + " " + battleStringMultiple;
			battleCountText.text = battleCountText.text.ToUpper();
		}
		else
		{
			battleCountText.text = (lastString + " " + battleStringSingle).ToUpper();
		}
		winPercentText.text = winPercent.ToString() + "%";
		burstPercentText.text = burstPercent.ToString() + "%";
	}

	public void Update()
	{
		PositionUIButtons();
		PositionUIStats();
	}

	private void PositionUIStats()
	{

	}

	private void PositionUIButtons()
	{
		// The spirit track tab's right edge sits at x=980, and the my-battles tab sits to its
		// left, overlapping by 2. With widths 200 and 150, spirit track is at 880 and my-battles
		// at 880-100-75+2=707.
		spiritTrackButton.transform.localPosition = new Vector3(980-spiritTrackButton.Width/2, 0, 0);
		myBattlesButton.transform.localPosition = new Vector3(spiritTrackButton.transform.localPosition.x - spiritTrackButton.Width/2 - myBattlesButton.Width/2 + 2, 0, 0);
		// Init set alpha to 0, so the group stays hidden until the first Update has positioned the
		// tabs.
		GetComponent<CanvasGroup>().alpha = 1;
	}

	private void DeSelectButtons()
	{
		foreach(BattleHistoryButton aButton in buttons)
		{
			aButton.DeSelect();
		}
	}

	public void OnButtonClick(BattleHistoryButton clickedButton)
	{
		// The selected tab is disabled, so clicking the current tab changes nothing and does not
		// notify the dialog.
		if(!clickedButton.enabled)
		{
			return;
		}
		DeSelectButtons();
		clickedButton.Select();
		battleHistory.OnBattleHistoryChange(clickedButton.battleType);
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel of the blade room with the spirit of the top on show and the battle record of its slot
/// (battles, wins, losses, draws as the battle history counts them).
/// </summary>
public class BladeRoomHistoryPanelController : MonoBehaviour
{
    public SpiritThumbsController SpiritThumb;
    public Text BattlesText;
    public Text WinsText;
    public Text LossesText;
    public Text DrawsText;

    private SlidePanel slide;
    private string currentSpirit = string.Empty;

    public string CurrentSpirit
    {
        get
        {
            return currentSpirit;
        }
    }

    public void Init()
    {
        if (slide == null)
        {
            slide = gameObject.GetComponent<SlidePanel>();
            if (slide == null)
            {
                slide = gameObject.AddComponent<SlidePanel>();
            }
            slide.Init(transform.localPosition.x, transform.localPosition.x - 613f, transform.localPosition.y, transform.localPosition.y);
        }
        currentSpirit = string.Empty;
    }

    public void Open()
    {
        gameObject.SetActive(true);
        slide.Open(0.2f, 0f);
        if (!string.IsNullOrEmpty(currentSpirit))
        {
            SpiritThumb.Open(true);
        }
    }

    public void Close()
    {
        slide.Close(0f, 0f, true);
        SpiritThumb.Close();
    }

    public void Exit()
    {
        slide.Exit();
        SpiritThumb.Close();
        currentSpirit = string.Empty;
    }

    /// <summary>
    /// Shows another spirit thumb.
    /// </summary>
    public void UpdateSpirit(string spiritId)
    {
        currentSpirit = spiritId;
        SpiritThumb.Close();
        SpiritThumb.Init(spiritId);
        SpiritThumb.Open(true);
    }

    /// <summary>
    /// Counts the slot's battles: results 3 and 4 are losses, 2 a draw, any other a win.
    /// </summary>
    public void UpdateContent(PlayerSaveDataManager.BladeSlot bladeSlot)
    {
        int wins = 0;
        int losses = 0;
        int draws = 0;
        for (int i = 0; i < bladeSlot.mBattles.Count; i++)
        {
            int result = bladeSlot.mBattles[i].Result;
            if (result == 3 || result == 4)
            {
                losses++;
            }
            else if (result == 2)
            {
                draws++;
            }
            else
            {
                wins++;
            }
        }
        BattlesText.text = bladeSlot.mBattles.Count.ToString("#,##0");
        WinsText.text = wins.ToString("#,##0");
        LossesText.text = losses.ToString("#,##0");
        DrawsText.text = draws.ToString("#,##0");
    }
}

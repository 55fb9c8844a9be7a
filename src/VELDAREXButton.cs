/*
 * Writes a matchup's coin reward, point reward and entry fee into text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class VELDAREXButton : MonoBehaviour
{
    public Text DurationText;
    public Text BladerPointRewardText;
    public Text CoinRewardText;
    public Text EntryFeeText;

    public void Init(int coinReward, int bmpReward, int entryFee)
    {
        // "#,##0" groups thousands, so 12345 shows as "12,345" with the culture's separator.
        BladerPointRewardText.text = bmpReward.ToString("#,##0");
        CoinRewardText.text = coinReward.ToString("#,##0");
        EntryFeeText.text = entryFee.ToString("#,##0");
    }
}

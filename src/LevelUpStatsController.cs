using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stat on a level-up screen: the meter shows the stat as it was, then fills by the gain after
/// a delay, with the gain written beside it.
/// </summary>
public class LevelUpStatsController : MonoBehaviour
{
    [SerializeField] private Image meterFill;
    [SerializeField] private Image increaseFill;
    [SerializeField] private Text increaseText;

    public float fillTime = 0.75f;

    private float currentValue;
    private float increase;
    private BasicTween fillTween;

    /// <summary>
    /// value is the stat now (0 to 1 on the meter) and increase what the level-up adds.
    /// </summary>
    public void Init(float value, float increase)
    {
        currentValue = value;
        this.increase = increase;
        fillTween = null;
        meterFill.fillAmount = currentValue;
        increaseFill.fillAmount = currentValue;
        // Shown in hundredths, as the stat meters read.
        increaseText.text = "+" + Mathf.RoundToInt(increase * 100f).ToString();
        increaseText.gameObject.SetActive(false);
    }

    public void FillMeter(float fuse)
    {
        fillTween = new BasicTween(currentValue, Mathf.Min(1f, currentValue + increase), fillTime, Ease.QuartEaseOut, fuse);
        fillTween.AddEventListener(EventDispatcher.COMPLETE, OnFillComplete);
        increaseFill.fillAmount = fillTween.value;
    }

    private void OnFillComplete()
    {
        fillTween.RemoveEventListener(EventDispatcher.COMPLETE, OnFillComplete);
        increaseText.gameObject.SetActive(true);
    }

    public void Update()
    {
        if (fillTween != null)
        {
            increaseFill.fillAmount = fillTween.Update();
        }
    }
}

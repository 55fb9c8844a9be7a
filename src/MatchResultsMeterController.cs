/*
 * Holds Inspector-assigned references to a results meter's fill image, level and bonus texts and
 * their containers, plus three tween fields, and exposes Open, which takes a delay and a bonus
 * amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchResultsMeterController : MonoBehaviour
{
    [SerializeField]
    private Image meterFill = null;

    [SerializeField]
    private Text levelText = null;

    [SerializeField]
    private Text bonusText = null;

    [SerializeField]
    private GameObject levelUpTextContainer = null;

    [SerializeField]
    private GameObject bonusTextContainer = null;

    private BasicTween fillTween = null;

    private BasicTween bonusMeterTween = null;

    private BasicTween openTween = null;

    public void Open(float delay, int bonus)
    {
    }
}

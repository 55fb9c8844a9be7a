using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Headline of the blade room: the name and alias of the top on show, with the switch strike logo
/// and the contest badge. Slides out while a blade is being modified.
/// </summary>
public class BladeRoomHeadlineController : MonoBehaviour
{
    public Text BladeNameText;
    public Text BladeAliasText;
    public GameObject SwitchStrikeLogo;
    public GameObject ContestBadge;

    private SlidePanel slide;

    public void Init()
    {
        // The slide is added once; later Inits reuse it.
        if (slide == null)
        {
            slide = gameObject.GetComponent<SlidePanel>();
            if (slide == null)
            {
                slide = gameObject.AddComponent<SlidePanel>();
            }
            slide.Init(transform.localPosition.x, transform.localPosition.x, transform.localPosition.y, transform.localPosition.y + 200f);
        }
    }

    public void ShowPanel()
    {
        gameObject.SetActive(true);
        slide.Open(0.1f, 0f);
    }

    public void HidePanel()
    {
        slide.Close(0f, 0f, true);
    }

    /// <summary>
    /// Fills the texts from the blade room's current top.
    /// </summary>
    public void ChangeContent(bool isSwitchStrike, bool isContest)
    {
        BladeLayer top = BladeRoomModel.Instance.CurrentBlade.top;
        if (top != null)
        {
            BladeNameText.text = top.PartName.ToUpper();
            string alias = top.AliasName;
            BladeAliasText.text = string.IsNullOrEmpty(alias) ? string.Empty : alias.ToUpper();
            BladeAliasText.gameObject.SetActive(!string.IsNullOrEmpty(alias));
        }
        SwitchStrikeLogo.SetActive(isSwitchStrike);
        ContestBadge.SetActive(isContest);
    }
}

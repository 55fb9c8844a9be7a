/*
 * Shows the current region's translated, upper-cased name and its mascot sprite; SetRegion hides
 * the mascot and beam until ShowMascot brings them back after the globe turns.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegionSelectNavigationController : MonoBehaviour
{
	public GameObject RegionHeadlineContainer;
	public Text RegionHeadlineText;
	public Image MascotImage;
	public GameObject Mascot;
	public GameObject Beam;



	public void Init(RegionDesc region)
	{
		// The region name is a translation token, not display text.
		RegionHeadlineText.text = Translator.Instance.Token (region.RegionName).ToUpper ();
		MascotImage.sprite = region.MascotIcon;
	}

	public void SetRegion(RegionDesc region)
	{
		Mascot.SetActive (false);
		Beam.SetActive (false);
		RegionHeadlineContainer.SetActive (false);
		RegionHeadlineText.text = Translator.Instance.Token (region.RegionName).ToUpper ();
		MascotImage.sprite = region.MascotIcon;
		RegionHeadlineContainer.SetActive (true);
	}

	public void ShowMascot()
	{
		Mascot.SetActive (true);
		Beam.SetActive (true);
	}

}

/*
 * Shows one player's slot in the multiplayer lounge: user name, upper-cased blade name, level, a
 * spirit thumbnail and a 3D blade built from three parts. SetPlayerDetails stores the spirit ID
 * and marks the slot active. Open later gives the thumbnail that ID, or an empty ID if the slot is
 * inactive. BuildBlade parents freshly fetched part objects under the rotation holder, and Close
 * destroys them again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerLoungePanel : MonoBehaviour
{
	[SerializeField]
	private SpiritThumbsController spiritThumb;

	[SerializeField]
	private GameObject contentContainer;

	[SerializeField]
	private Text userNameText;

	[SerializeField]
	private Text bladeNameText;

	[SerializeField]
	private Text levelText;

	[SerializeField]
	private GameObject bladeTiltHolder;

	[SerializeField]
	private GameObject bladeRotationHolder;

	private bool _active;

	private string spiritID = string.Empty;

	private List<GameObject> bladeParts;

	/// <summary>
	/// True gives full opacity and shows the content container; false dims the panel to half alpha
	/// and hides the content. Needs a CanvasGroup on this object.
	/// </summary>
	public bool Active
	{
		get
		{
			return _active;
		}
		set
		{
			if (value)
			{
				GetComponent<CanvasGroup>().alpha = 1f;
			}
			else
			{
				GetComponent<CanvasGroup>().alpha = 0.5f;
			}
			contentContainer.SetActive(value);
			_active = value;
		}
	}

	public void SetPlayerDetails(ProfileInfo profile, string bladeName, string spiritID, int level)
	{
		this.spiritID = spiritID;
		levelText.text = level.ToString();
		userNameText.text = profile.GetReadableName(true);
		bladeNameText.text = bladeName.ToUpper();
		// Sets the backing field directly, so the alpha and content container keep whatever the
		// Active setter last applied.
		_active = true;
	}

	public void BuildBlade(BladePartId layerID, BladePartId diskID, BladePartId driverID)
	{
		// Both holders stay hidden while the parts are attached and placed, and their rotations
		// start from identity, so the blade shows only once fully assembled.
		bladeTiltHolder.SetActive(false);
		bladeRotationHolder.SetActive(false);
		bladeTiltHolder.transform.localRotation = Quaternion.Euler(Vector3.zero);
		bladeRotationHolder.transform.localRotation = Quaternion.Euler(Vector3.zero);
		GameObject bladeTopObj = BladeManager.Instance.GetBladeTopObj(layerID);
		GameObject bladeMiddleObj = BladeManager.Instance.GetBladeMiddleObj(diskID);
		GameObject bladeBottomObj = BladeManager.Instance.GetBladeBottomObj(driverID);
		// Each part is turned 180 degrees about the vertical axis before parenting.
		bladeTopObj.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		bladeMiddleObj.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		bladeBottomObj.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		bladeParts = new List<GameObject>();
		bladeParts.Add(bladeTopObj);
		bladeParts.Add(bladeMiddleObj);
		bladeParts.Add(bladeBottomObj);
		foreach (GameObject bladePart in bladeParts)
		{
			Utility.SetLayer(bladePart.transform, base.gameObject.layer);
			bladePart.transform.SetParent(bladeRotationHolder.transform);
			bladePart.transform.localScale = Vector3.one;
		}
		Vector3 position = Vector3.zero;
		Vector3 position2 = Vector3.zero;
		Vector3 position3 = Vector3.zero;
		// ModelComponent.GetPositions fills the three positions from the part transforms; they are
		// applied as local positions, so they are relative to the rotation holder.
		ModelComponent.GetPositions(bladeTopObj.transform, bladeMiddleObj.transform, bladeBottomObj.transform, ref position, ref position2, ref position3);
		bladeTopObj.transform.localPosition = position;
		bladeMiddleObj.transform.localPosition = position2;
		bladeBottomObj.transform.localPosition = position3;
		// The parts keep a local scale of one, so the holder's uniform 325 sets the blade's
		// displayed size.
		bladeRotationHolder.transform.localScale = new Vector3(325f, 325f, 325f);
		bladeTiltHolder.SetActive(true);
		bladeRotationHolder.SetActive(true);
	}

	public void Open()
	{
		base.gameObject.SetActive(true);
		// The thumbnail is closed first and then re-initialised, so it reopens with the current
		// ID.
		spiritThumb.Close();
		if (_active)
		{
			spiritThumb.Init(spiritID);
		}
		else
		{
			spiritThumb.Init(string.Empty);
		}
		spiritThumb.Open(false);
	}

	public void Close()
	{
		base.gameObject.SetActive(false);
		spiritThumb.Close();
		// Each part is unparented before being destroyed; clearing the list makes a second Close
		// skip this loop.
		if (bladeParts != null)
		{
			foreach (GameObject bladePart in bladeParts)
			{
				bladePart.transform.SetParent(null);
				Object.Destroy(bladePart);
			}
			bladeParts = null;
		}
	}
}

/*
 * Builds the profile icon picker. Init instantiates one thumb per icon id inside a scroll
 * container and lays them out in staggered rows that alternate between three and two thumbs. It
 * then sizes the container to the last row, selects the player's current icon and applies the
 * player's color. SelectIcon highlights one thumb, falling back to the first, and scrolls the
 * container toward it. Kill detaches each thumb's click listener.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Profile icon selector.
/// </summary>
public class ProfileIconSelector : MonoBehaviour
{
	public RectTransform ScrollContainer;
	public GameObject ThumbPrefab;
	public ScrollRect Scroll;
	private List<ProfileIconThumb> thumbs;

	private const float collSpacing = 200.0f;
	private const float rowSpacing = 175.0f;
	private const float bufferSpacing = 50.0f;

	private ProfileIconThumb selectedThumb;

	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init()
	{
		int collIndex = 0;
		int rowIndex = 0;
		float scrollHeight = 0.0f;
		float fuseDelay = 0.0f;

		thumbs = new List<ProfileIconThumb> ();

		int i = 0;
		foreach(int id in PlayerProfileModel.Instance.GetIconIds())
		{
			GameObject thumbGo = GameObject.Instantiate (ThumbPrefab);
			// Each thumb's Fuse delay grows by 0.025 per index, so i = 2 gets 0.05.
			thumbGo.GetComponent<Fuse> ().delay = fuseDelay + i * 0.025f;
			// Thumbs stay inactive until all of them are placed and the container is sized.
			thumbGo.SetActive (false);

			ProfileIconThumb thumb = thumbGo.GetComponent<ProfileIconThumb> ();

			thumbs.Add(thumb);
			thumb.transform.SetParent (ScrollContainer, false);
			thumb.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

			thumb.Init (id);

			float x = 0.0f;

			// Odd rows shift right by half a column (100 of the 200 spacing), so they sit between
			// the thumbs of the rows beside them.
			if(rowIndex % 2 == 1)
			{
				x = 100.0f;
			}

			// For the fourth icon (row 1, column 0) this gives x = 0 * 200 + 100 = 100 and y = 1 *
			// -175 - 50 = -225.
			thumb.GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (collIndex * collSpacing + x, rowIndex * -rowSpacing - bufferSpacing);


			collIndex++;

			// Overwritten on every pass, so only the last thumb's local y counts; the extra 222
			// and the buffer leave room below it, and the negated value becomes the container
			// height.
			scrollHeight = thumb.transform.localPosition.y - 222.0f - bufferSpacing;

			// Even rows wrap after three thumbs, odd rows after two.
			if(rowIndex % 2 == 0)
			{
				if(collIndex > 2)
				{
					rowIndex++;
					collIndex = 0;
				}
			}
			else
			{
				if(collIndex > 1)
				{
					rowIndex++;
					collIndex = 0;
				}
			}
			i++;
		}

		ScrollContainer.sizeDelta = new Vector2 (ScrollContainer.sizeDelta.x, -scrollHeight);

		foreach(ProfileIconThumb thumb in thumbs)
		{
			thumb.gameObject.SetActive (true);
		}

		int currSelectedIconId = PlayerProfileModel.Instance.Icon;

		SelectIcon (PlayerProfileModel.Instance.Icon);
		SetThumbColor (PlayerProfileModel.Instance.IconColor);

	}

	private void CenterThumb()
	{
		RectTransform rt = selectedThumb.GetComponent<RectTransform> ();
		RectTransform srt = Scroll.GetComponent<RectTransform> ();

		float distanceFromCenter = (rt.anchoredPosition.y) * 0.5f;

		float thumbH = rt.rect.height * 0.5f;
		float parentRectH = srt.rect.height;

		float topAnchorVal = distanceFromCenter + ScrollContainer.anchoredPosition.y;
		float bottomAnchorVal = (distanceFromCenter - thumbH) + ScrollContainer.anchoredPosition.y + parentRectH;

		// above scroll view
		if (topAnchorVal > 0)
		{
			ScrollContainer.anchoredPosition = new Vector2 (0, ScrollContainer.anchoredPosition.y - topAnchorVal);
			return;
		}
		// below scroll view
		if (bottomAnchorVal < 0)
		{
			ScrollContainer.anchoredPosition = new Vector2 (0, ScrollContainer.anchoredPosition.y - bottomAnchorVal);
			return;
		}

	}


	public void SelectIcon(int iconID)
	{
		bool def = false;
		foreach(ProfileIconThumb thumb in thumbs)
		{
			if(thumb.Id == iconID)
			{
				thumb.Select();
				selectedThumb = thumb;
				def = true;
			}
			else
			{
				thumb.DeSelect();
			}
		}

		if(!def)
		{
			selectedThumb = thumbs[0];
			selectedThumb.Select();
		}
		CenterThumb ();

	}

	public void SetThumbColor(Color color)
	{
		int index = 0;

		foreach(ProfileIconThumb thumb in thumbs)
		{
			// Thumbs above the view and locked thumbs change at once; only the remaining thumbs
			// use a stagger step, so their delays run 0, 0.025, 0.05 and so on.
			if(IsThumbAboveScreen(thumb))
			{
				thumb.SetColor(color, 0.0f);
				continue;
			}
			if(thumb.IsLocked)
			{
				thumb.SetColor(color, 0.0f);
				continue;
			}
			thumb.SetColor(color, index * 0.025f);
			index++;
		}
	}

	private bool IsThumbAboveScreen(ProfileIconThumb thumb)
	{
		if(thumb.YBottom < ScrollContainer.anchoredPosition.y)
		{
			return true;
		}

		return false;
	}

	public void Kill()
	{
		foreach(ProfileIconThumb thumb in thumbs)
		{
			thumb.Kill ();
		}
	}
}

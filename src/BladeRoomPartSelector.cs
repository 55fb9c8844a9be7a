/*
 * Shows the selected part's name and level beside a shield, widening the label container to reveal
 * the text and scaling the shield up each time the measured content width changes. UpdateContent
 * sets the texts and clears the cached width, and the next Update lays the content out again and
 * restarts both tweens. Open hides the SST and SlingShock logos and subscribes to the details
 * pop-out's "open" event, and OnOpen shows them when it fires. Close unsubscribes and forgets the
 * shown part.
 */
using UnityEngine;
using UnityEngine.UI;

public class BladeRoomPartSelector : BladeSelectPanelController
{
	[SerializeField]
	private Text labelText;

	[SerializeField]
	private GameObject labelTextContainer;

	[SerializeField]
	private Text levelText;

	[SerializeField]
	private GameObject levelContainer;

	[SerializeField]
	private RectTransform shieldRect;

	[SerializeField]
	private AliasNamePanel aliasPanel;

	public GameObject SSTContainer;

	public Animator SSTAnimator;

	public RectTransform SlingShockLogo;

	public Vector2 NormalPosition;

	public Vector2 RipFirePosition;

	private BasicTween maskTween;

	private BasicTween shieldTween;

	private string _currentPartName = string.Empty;

	private float _contentWidth;

	private bool _isMasking;

	private bool _open;

	private bool isSST;

	private bool isSlingShock;

	private bool isRipFire;

	public void UpdateContent(string partName, string partAlias, int level)
	{
		// The comparison ignores case, so a name that differs only in case keeps the current
		// display and does not restart the animation.
		if (_currentPartName.ToLower() == partName.ToLower())
		{
			return;
		}
		aliasPanel.UpdateContent(partAlias, _open);
		// Zeroing the cached width makes the next PositionContent call see a change, so the layout
		// and tweens replay even when the new label measures the same width as the old one.
		_contentWidth = 0f;
		_currentPartName = partName;
		labelText.text = partName.ToUpper();
		levelText.text = level.ToString();
		// The logos appear here only when the panel is already open; otherwise they are hidden and
		// wait for Open and its event.
		if (SSTContainer != null)
		{
			if (_open && isSST)
			{
				SSTContainer.SetActive(true);
				SSTAnimator.Play("SSTLogo_Buildout");
			}
			else
			{
				SSTContainer.SetActive(false);
			}
		}
		if (SlingShockLogo != null)
		{
			if (_open && isSlingShock)
			{
				SlingShockLogo.gameObject.SetActive(true);
			}
			else
			{
				SlingShockLogo.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Either SST or RipFire moves the SlingShock logo to RipFirePosition. SetIsRipFire applies the
	/// same rule, so the position does not depend on which setter runs last.
	/// </summary>
	public void SetSST(bool isSST)
	{
		this.isSST = isSST;
		if (isRipFire || isSST)
		{
			SlingShockLogo.anchoredPosition = RipFirePosition;
		}
		else
		{
			SlingShockLogo.anchoredPosition = NormalPosition;
		}
	}

	/// <summary>
	/// This only stores the flag, which takes effect on the next UpdateContent or OnOpen.
	/// </summary>
	public void SetIsSlingShock(bool isSlingShock)
	{
		this.isSlingShock = isSlingShock;
	}

	public void SetIsRipFire(bool isRipFire)
	{
		this.isRipFire = isRipFire;
		if (isRipFire || isSST)
		{
			SlingShockLogo.anchoredPosition = RipFirePosition;
		}
		else
		{
			SlingShockLogo.anchoredPosition = NormalPosition;
		}
	}

	public override void Open()
	{
		base.Open();
		aliasPanel.Open();
		_open = true;
		// OnOpen removes this listener itself, so it runs at most once for each Open.
		detailsPopOut.Dispatch.AddEventListener("open", OnOpen);
		if (SSTContainer != null)
		{
			SSTContainer.SetActive(false);
		}
		if (SlingShockLogo != null)
		{
			SlingShockLogo.gameObject.SetActive(false);
		}
	}

	public override void Close()
	{
		detailsPopOut.Dispatch.RemoveEventListener("open", OnOpen);
		// Clearing the name lets UpdateContent show and animate the same part again after the next
		// Open.
		_currentPartName = string.Empty;
		aliasPanel.Close();
		base.Close();
		_open = false;
	}

	private void OnOpen()
	{
		detailsPopOut.Dispatch.RemoveEventListener("open", OnOpen);
		if (isSST)
		{
			SSTContainer.SetActive(true);
			SSTAnimator.Play("SSTLogo_Buildout");
		}
		if (isSlingShock)
		{
			SlingShockLogo.gameObject.SetActive(true);
		}
	}

	public void Update()
	{
		// PositionContent runs every frame but only acts when the measured width has changed.
		PositionContent();
		if (_isMasking)
		{
			// maskTween drives the label container's width, set up from 0 to the label width plus
			// 10. shieldTween drives the level shield's uniform scale, set up from 0.3 to 1.
			float value = maskTween.Update();
			RectTransform labelRect = labelTextContainer.GetComponent<RectTransform>();
			labelRect.sizeDelta = new Vector2(value, labelRect.sizeDelta.y);
			float shieldScale = shieldTween.Update();
			levelContainer.transform.localScale = new Vector3(shieldScale, shieldScale, 1f);
		}
	}

	private void PositionContent()
	{
		// Example: a shield 60 wide and a label 200 wide give content 60+10+200=270, the level at
		// -135+30=-105, and the label container at -105+30+10=-65.
		float shieldWidth = shieldRect.sizeDelta.x;
		float gap = 10f;
		float labelWidth = labelText.GetComponent<RectTransform>().sizeDelta.x;
		float contentWidth = shieldWidth + gap + labelWidth;
		float levelX = -contentWidth / 2f + shieldWidth / 2f;
		float labelX = levelX + shieldWidth / 2f + gap;
		// A label resized by new text changes the width and triggers a fresh reveal here.
		if (_contentWidth != contentWidth)
		{
			levelContainer.transform.localPosition = new Vector3(levelX, levelContainer.transform.localPosition.y, 0f);
			labelTextContainer.transform.localPosition = new Vector3(labelX, labelTextContainer.transform.localPosition.y, 0f);
			if (maskTween != null)
			{
				// Unhooking the replaced tween keeps it from calling OnMaskComplete later.
				maskTween.RemoveEventListener("complete", OnMaskComplete);
			}
			maskTween = new BasicTween(0f, labelWidth + 10f, 0.75f, Ease.ExpoEaseOut, 0.1f);
			maskTween.AddEventListener("complete", OnMaskComplete);
			RectTransform labelRect = labelTextContainer.GetComponent<RectTransform>();
			// The width is applied from the new tween at once instead of waiting for the next
			// Update.
			labelRect.sizeDelta = new Vector2(maskTween.value, labelRect.sizeDelta.y);
			shieldTween = new BasicTween(0.3f, 1f, 0.35f, Ease.ExpoEaseOut, 0f);
			_contentWidth = contentWidth;
			_isMasking = true;
		}
	}

	private void OnMaskComplete()
	{
		maskTween.RemoveEventListener("complete", OnMaskComplete);
		// Clearing the flag also stops shieldTween updates, so the shield keeps its last applied
		// scale.
		_isMasking = false;
	}
}

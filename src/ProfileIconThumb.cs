/*
 * One selectable icon tile. Init loads the tile's lock state, sprite and unlock level and
 * registers a click listener, which Kill removes. Clicking an unlocked tile sets the player's
 * icon; clicking a locked one shows an unlock-level panel that Update hides after about three
 * seconds. SetColor only records a target color and a delay; Update applies the color once the
 * delay has passed, with a small scale pop. YBottom gives the tile's lower edge for scroll checks.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Profile icon thumb.
/// </summary>
public class ProfileIconThumb : MonoBehaviour
{
	public int Id;

	public Image Backing;
	public Image Icon;
	public GameObject Selected;
	public SnappyButton2 Button;
	public GameObject Container;
	public GameObject LockedIcon;
	public Color LockedTintColor;
	public GameObject Frame;
	public GameObject UnlockPanel;
	public Text BeymasterLevelUnlockText;
	private float colorChangeDelay = 0.0f;
	private Color selectColor;
	private bool isLocked;
	private bool unlockPanelShowing;
	private float unlockPanelShowTimer;

	public void Init(int id)
	{
		Id = id;

		// Locking first lets SetLocked set the locked tint before any other color arrives.
		SetLocked (!PlayerSaveDataManager.Instance.IsPlayerIconUnlocked (id));
		Icon.sprite = PlayerProfileModel.Instance.GetIconById (id);
		Button.AddEventListener("click", OnClick);
		BeymasterLevelUnlockText.text = BeymasterManager.Instance.GetLevelIconUnlock(Id).ToString();
	}

	public void Kill()
	{
		Button.RemoveEventListener ("click", OnClick);
	}

	/// <summary>
	/// Select this instance.
	/// </summary>
	public void Select()
	{
		Button.Disable (false);
		Selected.SetActive (true);
	}

	public void DeSelect()
	{

		Button.Enable ();
		Selected.SetActive (false);
		if(isLocked)
		{
			LockedIcon.SetActive(true);
			UnlockPanel.SetActive(false);
			unlockPanelShowing = false;
		}
	}

	public void SetLocked(bool locked)
	{
		isLocked = locked;
		if(locked)
		{
			LockedIcon.SetActive (true);
			SetColor(LockedTintColor, 0.0f);
			Frame.SetActive(false);
		}
		else
		{
			LockedIcon.SetActive (false);
			Frame.SetActive (true);
		}
	}

	public bool IsLocked
	{
		get
		{
			return isLocked;
		}
	}

	public void SetColor(Color color, float delay = 0.0f)
	{
		// A locked tile always stores LockedTintColor, whatever color is passed in.
		if(selectColor == color)
		{
			return;
		}

		colorChangeDelay = delay;

		if(isLocked)
		{
			selectColor = LockedTintColor;
		}
		else
		{
			selectColor = color;
		}
	}

	private void OnClick(string id)
	{
		if(!isLocked)
		{
			PlayerProfileModel.Instance.Icon = Id;
		}
		else
		{
			ToggleUnlockPanel();
		}
	}

	private void ToggleUnlockPanel()
	{
		if(!unlockPanelShowing)
		{
			LockedIcon.SetActive(false);
			UnlockPanel.SetActive(true);
			// Update counts this down by Time.deltaTime and closes the panel again when it reaches
			// zero.
			unlockPanelShowTimer = 3.0f;
			unlockPanelShowing = true;
		}
		else
		{
			LockedIcon.SetActive(true);
			UnlockPanel.SetActive(false);
			unlockPanelShowing = false;
		}
	}

	public void Update()
	{
		if(unlockPanelShowing)
		{
			if(unlockPanelShowTimer > 0.0f)
			{
				unlockPanelShowTimer -= Time.deltaTime;
			}
			else
			{
				ToggleUnlockPanel();
			}
		}
		// Runs whether or not the panel is showing; once the delay has passed, the color is
		// written only when it differs, so the pop plays once per change.
		if(colorChangeDelay > 0.0f)
		{
			colorChangeDelay -= Time.deltaTime;
		}
		else
		{
			if(Icon.color == selectColor)
			{
				return;
			}
			Icon.color = selectColor;
			Backing.color = selectColor;

			Container.AnimateScaleTo (new Vector3 (1.0f, 1.0f, 1.0f), 0.35f, EaseMode.Out, EaseType.OverAndBack, new Vector3 (0.9f, 0.9f, 1.0f));
		}
	}

	public float YBottom 
	{
		get 
		{
			// Absolute anchored y plus height, scaled by the parent's y scale; for example, y =
			// -225, height 150 and scale 1 give 375.
			return (Mathf.Abs (ThumbRect.anchoredPosition.y) + ThumbRect.sizeDelta.y) * this.transform.parent.localScale.y;
		}
	}

	private RectTransform _thumbRect;
	private RectTransform ThumbRect
	{
		get
		{
			if(_thumbRect == null)
			{
				_thumbRect = this.gameObject.GetComponent<RectTransform> ();
			}
			return _thumbRect;
		}
	}
}

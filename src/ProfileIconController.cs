/*
 * Drives a profile icon widget. Init paints every part in one color, sets the level text and
 * sprite, and records these values. SetColor and SetIcon then return early when nothing has
 * changed, and otherwise play a short scale pop from 0.85 back to full size. RefreshLevel rewrites
 * the level text from the global level manager.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Profile icon controller.
/// </summary>
public class ProfileIconController : MonoBehaviour
{
	public Image Backing;
	public Image Inner;
	public Image Icon;
	public Image BeymasterBacking;
	public Text BeymasterLevel;
	public GameObject BeymasterLevelContainer;

	private int currLevel;
	private int currIcon;
	private Color currColor;

	/// <summary>
	/// Init the specified icon with id and color.
	/// </summary>
	public void Init(int iconId, Color iconColor, int beymasterLevel)
	{

		// Only Backing is optional; the other image and text references must be assigned before
		// Init or SetColor is called.
		if (Backing != null)
		{
			Backing.color = iconColor;
		}
		Inner.color = iconColor;
		Icon.color = iconColor;
		BeymasterBacking.color = iconColor;
		BeymasterLevel.color = iconColor;
		BeymasterLevel.text = beymasterLevel.ToString ();
		Sprite sprite = PlayerProfileModel.Instance.GetIconById (iconId);

		Icon.sprite = sprite;

		currLevel = beymasterLevel;
		currIcon = iconId;
		currColor = iconColor;
		currLevel = beymasterLevel;
	}

	/// <summary>
	/// Sets the color.
	/// </summary>
	/// <param name="color">Color.</param>
	public void SetColor(Color color)
	{
		// A repeated color returns before the pop animation, so callers can call this often.
		if(currColor == color)
		{
			return;
		}

		if (Backing != null)
		{
			Backing.color = color;
		}
		Inner.color = color;
		Icon.color = color;
		BeymasterBacking.color = color;
		BeymasterLevel.color = color;

		gameObject.AnimateScaleTo (new Vector3 (1.0f, 1.0f, 1.0f), 0.35f, EaseMode.Out, EaseType.OverAndBack, new Vector3 (0.85f, 0.85f, 1.0f));
		currColor = color;
	}

	/// <summary>
	/// Sets the icon.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void SetIcon(int id)
	{
		if (currIcon == id)
		{
			return;
		}
		Icon.gameObject.SetActive (false);
		Icon.sprite = PlayerProfileModel.Instance.GetIconById (id);
		Icon.gameObject.SetActive (true);
		gameObject.AnimateScaleTo (new Vector3 (1.0f, 1.0f, 1.0f), 0.35f, EaseMode.Out, EaseType.OverAndBack, new Vector3 (0.85f, 0.85f, 1.0f));
		currIcon = id;
	}

	public void RefreshLevel()
	{
		if(BeymasterLevelContainer == null)
		{
			return;
		}

		// currLevel is only written by Init, so this compares against the level passed there.
		if(BeymasterManager.Instance.Level == currLevel)
		{
			return;
		}

		BeymasterLevelContainer.SetActive(false);
		BeymasterLevel.text = BeymasterManager.Instance.Level.ToString();
		BeymasterLevelContainer.SetActive(true);
	}
		
}

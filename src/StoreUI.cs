/*
 * Shows a coin count next to an icon and keeps the pair centred horizontally every frame. Setting
 * Coins replays scale and fade animations on both parts.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreUI : MonoBehaviour {
	[SerializeField] private GameObject icon;
	[SerializeField] private GameObject currency;
	[SerializeField] private Text currencyText;

	/// <summary>
	/// Stays -1 until Init or the Coins setter assigns a count.
	/// </summary>
	int _coins = -1;

	public void Init(int initCoins) {
		_coins = initCoins;
		currencyText.text = initCoins.ToString("#,##0");
	}

	void Update() {
		RectTransform iconRect = icon.GetComponent<RectTransform>();
		RectTransform currencyRect = currency.GetComponent<RectTransform>();

		float width1 = iconRect.sizeDelta.x;
		float width2 = 10f;
		float width3 = currencyRect.sizeDelta.x;

		float fullWidth = width1 + width2 + width3;

		// Example: icon width 40, gap 10 and currency width 60 give fullWidth 110, so the icon
		// sits at x -55 and the currency at -55 + 40 + 10 = -5.
		float offsetX1 = -fullWidth/2;
		float offsetX2 = offsetX1 + width1 + width2;

		icon.transform.localPosition = new Vector3(offsetX1, icon.transform.localPosition.y, 0);
		currency.transform.localPosition = new Vector3(offsetX2, currency.transform.localPosition.y, 0);
	}

	public int Coins {
		get { return _coins; }
		set {
			currency.GetComponent<CanvasGroup>().alpha = 0;
			currencyText.text = value.ToString("#,##0");
			AnimateChange();
			_coins = value;
		}
	}

	public void AnimateChange() {
		icon.GetComponent<AnimateScale>().Play();
		currency.GetComponent<AnimateScale>().Play();
		currency.GetComponent<AnimateAlpha>().Play();
	}
}

/*
 * Builds one colour swatch for each variant of a blade part, arranges the swatches in up to three
 * rows and reports the one the player picks. Init fills the name and alias labels, destroys any
 * previous swatches, asks HexLayoutUtility how many go in each row, then creates, locks and
 * staggers each swatch before marking the part's current variant as selected. Clicking a swatch
 * selects it, deselects the others and passes its variant to OnVariantChange. Kill destroys the
 * swatches after removing their click handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ColorSelectionOverlay : MonoBehaviour
{
	public Text PartNameText;
	public Text PartAliasNameText;
	public GameObject PartAliasContainer;
	public Text PartLevelText;

	public RectTransform Row1Container;
	public RectTransform Row2Container;
	public RectTransform Row3Container;
	public GameObject VariantSwatchPrefab;

	public RectTransform SwatchContainer;

	public Action<BladeVariant> OnVariantChange;

	private List<VariantSwatchPanel> swatchList;
	private Vector3 currLayout;
	private int currCount = 0;

	public void Init(BladePart bladePart, BladeManager.BladePartType partType)
	{
		PartNameText.text = bladePart.PartName.ToUpper ();
		if (bladePart.AliasName != string.Empty) 
		{
			PartAliasNameText.text = bladePart.AliasName.ToUpper ();
			PartAliasContainer.SetActive (true);
		} 
		else
		{
			PartAliasContainer.SetActive (false);
		}

		int variantCount = bladePart.GetVariants ().Length;

		//always hide the container, then show it when its ready to be seen.
		SwatchContainer.gameObject.SetActive (false);

		//clear on a reload for the clear variants init
		Clear ();

		//figure out the rows we need
		currLayout = HexLayoutUtility.GetRowLayout (variantCount - 1);

		// A layout with a first row but no third row is placed at y -125; every other layout at
		// -100.
		if (currLayout.x > 0 && currLayout.z == 0)
		{
			SwatchContainer.anchoredPosition = new Vector2 (0, - 125);
		} 
		else
		{
			SwatchContainer.anchoredPosition = new Vector2 (0, - 100);
		}

		Debug.Log ("ROW1: " + currLayout.x.ToString () + " ROW2: " + currLayout.y.ToString () + " ROW3: " + currLayout.z.ToString ());

		//create the swatches
		swatchList = new List<VariantSwatchPanel> ();
		for (int a = 0; a < variantCount; a++)
		{
			GameObject swatch = GameObject.Instantiate (VariantSwatchPrefab) as GameObject;
			VariantSwatchPanel panel = swatch.GetComponent<VariantSwatchPanel> ();
			BladeVariant variant = bladePart.GetVariants ()[a];
			panel.Init (bladePart.GetVariants() [a]);

			var bladePartId = bladePart.GetBladePartId ();
			// The part id is given this variant's id so the unlock and digital checks below are
			// made per colour, not for the part as a whole.
			bladePartId.VariantId = variant.Id;

			bool partUnlocked = PlayerSaveDataManager.Instance.IsPartUnlocked (bladePartId);
			bool partIsDigital = PlayerSaveDataManager.Instance.IsBladePartDigital (bladePartId);

			if (!partUnlocked)
			{
				panel.Lock (partIsDigital);
			}

			// Swatches open 0.05 apart after a 0.75 lead: the first at 0.75, the fourth at 0.9.
			panel.Open (a * 0.05f + 0.75f);
			panel.OnSwatchClick += OnSwatchClick;

			//add it to the stack
			AddSwatch (a, swatch);

			//keep it in the list so I can check for it later
			swatchList.Add (panel);
		}

		currCount = variantCount;

		//show the container
		SwatchContainer.gameObject.SetActive (true);

		//select teh aactive one
		var activeVariantId = bladePart.GetCurrentVariant ();
		foreach (var panel in swatchList) 
		{
			// Marks every swatch whose variant id matches the current one; OnVariantChange is not
			// raised here.
			if (panel.Variant.Id == activeVariantId) 
			{
				panel.Selected = true;
			}
		}
	}

	public void Kill()
	{
		Clear ();
	}

	private void AddSwatch(int index, GameObject swatch)
	{
		// Indices fill row 1, then row 2, then row 3: with a layout of (3, 4, 3), indices 0 to 2
		// go to row 1, 3 to 6 to row 2 and 7 to 9 to row 3.
		if (index < currLayout.x)
		{
			swatch.transform.SetParent (Row1Container);
			swatch.transform.localScale = new Vector3 (0.5f, 0.5f, 0f);
			swatch.transform.localPosition = new Vector3 (0, 0, 0);
		}
		else if (index < currLayout.x + currLayout.y)
		{
			swatch.transform.SetParent (Row2Container);
			swatch.transform.localScale = new Vector3 (0.5f, 0.5f, 0f);
			swatch.transform.localPosition = new Vector3 (0, 0, 0);
		}
		else
		{
			swatch.transform.SetParent (Row3Container);
			swatch.transform.localScale = new Vector3 (0.5f, 0.5f, 0f);
			swatch.transform.localPosition = new Vector3 (0, 0, 0);
		}
	}

	private void OnSwatchClick(VariantSwatchPanel clickedSwatch)
	{
		if (swatchList != null)
		{
			//loop through and clear out all the non-clicked swatches
			foreach (var x in swatchList)
			{
				if (x == clickedSwatch)
				{
					x.Selected = true;

					// Only the clicked swatch raises OnVariantChange, and only when a listener is
					// attached.
					if (OnVariantChange != null)
						OnVariantChange (clickedSwatch.Variant);
				}
				else
					x.Selected = false;
			}
		}
	}

	private void Clear()
	{
		if (swatchList != null)
		{
			foreach (var x in swatchList) 
			{
				x.OnSwatchClick -= OnSwatchClick;
				// DestroyImmediate removes old swatches at once, so they are gone from the row
				// containers before Init adds new ones in the same frame.
				DestroyImmediate (x.gameObject);
			}
		}
	}
}

/*
 * Shows a three-slot loss tracker for a triple-elimination tournament and plays the elimination
 * reveal. Init stores the loss count and marks the slots for earlier losses without animation.
 * Open then animates the slot for the newest loss, so Init must run first. EliminationSequence is
 * a coroutine that marks the third slot and swaps the slots for a status label and an eliminated
 * badge. It raises OnBuildoutComplete when it finishes. Close hides the panel and resets the slot
 * colours and crosses.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class VELDAREXTripleEliminationLossPanel : MonoBehaviour
{
	public Image LossBacking1;
	public Image LossBacking2;
	public Image LossBacking3;
	
	public GameObject LossX1;
	public GameObject LossX2;
	public GameObject LossX3;
	
	public GameObject EliminatedContainer;
	public GameObject EliminatedSkull;
	
	public Text PanelLabelText;
	public Color LossColor;
	
	/// <summary>
	/// Number of losses, including the one being shown; values 1 to 3 light a slot, and other
	/// values mark nothing.
	/// </summary>
	private int lossCount;

	public delegate void OnLossPanelBuildoutComplete();
	public event OnLossPanelBuildoutComplete OnBuildoutComplete;
	
	public void Init(int lossCount)
	{
		this.lossCount = lossCount;
		PanelLabelText.text = Translator.Instance.Token("veldarex_losses");
		
		EliminatedContainer.SetActive(false);
		EliminatedSkull.SetActive(false);
		
		// Only the slots before the newest loss are set here: a count of 2 marks slot 1, and a
		// count of 3 marks slots 1 and 2. TickLoss then fills the newest slot.
		if (lossCount == 2)
		{
			LossBacking1.color = LossColor;
			LossX1.SetActive(true);
		}
		if (lossCount == 3)
		{
			LossBacking1.color = LossColor;
			LossX1.SetActive(true);
			LossBacking2.color = LossColor;
			LossX2.SetActive(true);
		}
	}

	public void Open()
	{
		gameObject.SetActive(true);
		TickLoss();
	}

	public void Close()
	{
		gameObject.SetActive(false);
		
		LossBacking1.color = Color.white;
		LossBacking2.color = Color.white;
		LossBacking3.color = Color.white;
		LossX1.SetActive(false);
		LossX2.SetActive(false);
		LossX3.SetActive(false);
	}

	IEnumerator EliminationSequence()
	{
		// Steps are spaced by waits of 0.25, 0.5, 0.1 and 0.4 seconds, so the completion event
		// fires about 1.25 seconds after the coroutine starts.
		yield return new WaitForSeconds(0.25f);
		
		LossBacking3.color = LossColor;
		// The third cross is animated with 1.5 as its extra scale argument, settling at normal
		// size.
		LossX3.AnimateScaleTo(new Vector3(1, 1, 1), 0.35f, EaseMode.Out, EaseType.OverAndBack, new Vector3(1.5f, 1.5f, 1));
		LossX3.SetActive(true);

		yield return new WaitForSeconds(0.5f);
		
		LossX1.SetActive(false);
		LossX2.SetActive(false);
		LossX3.SetActive(false);
		LossBacking1.gameObject.SetActive(false);
		LossBacking2.gameObject.SetActive(false);
		LossBacking3.gameObject.SetActive(false);
		
		// The container and label are hidden, then repositioned and shown again, so their
		// animations begin from hidden.
		EliminatedContainer.SetActive(false);
		PanelLabelText.gameObject.SetActive(false);
		PanelLabelText.text = Translator.Instance.Token("common_status");
		// The label is retitled to the status token and animated to y -75.
		PanelLabelText.gameObject.AnimateUIPositionTo(new Vector2(0, -75), 0.15f, EaseMode.Out, EaseType.OverAndBack, new Vector2(0, -90));
		PanelLabelText.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(0.1f);
		
		EliminatedContainer.AnimateUIPositionTo(new Vector2(0, -5), 0.15f, EaseMode.Out, EaseType.OverAndBack, new Vector2(0, -20));
		EliminatedContainer.SetActive(true);
		
		yield return new WaitForSeconds(0.4f);
		
		EliminatedSkull.AnimateScaleTo(new Vector3(1, 1, 1), 0.35f, EaseMode.In, EaseType.OverAndBack, new Vector3(1.75f, 1.75f, 1));
		EliminatedSkull.SetActive(true);
		
		// The event is raised only when a listener is attached, avoiding an invoke on a null
		// delegate.
		if (OnBuildoutComplete != null)
		{
			OnBuildoutComplete.Invoke();
		}
	}
	
	private void TickLoss()
	{
		if (lossCount == 1)
		{
			LossBacking1.color = LossColor;
			// The newest cross scales to full size with an exponential ease, using 0.3 as its
			// extra scale argument.
			LossX1.AnimateScaleTo(new Vector3(1, 1, 1), 0.5f, EaseMode.Out, EaseType.Exponential, new Vector3(0.3f, 0.3f, 1));
			LossX1.SetActive(true);
		}
		if (lossCount == 2)
		{
			LossBacking2.color = LossColor;
			LossX2.AnimateScaleTo(new Vector3(1, 1, 1), 0.5f, EaseMode.Out, EaseType.Exponential, new Vector3(0.3f, 0.3f, 1));
			LossX2.SetActive(true);
		}
		if (lossCount == 3)
		{
			LossBacking3.color = LossColor;
			LossX3.AnimateScaleTo(new Vector3(1, 1, 1), 0.5f, EaseMode.Out, EaseType.Exponential, new Vector3(0.3f, 0.3f, 1));
			LossX3.SetActive(true);
		}
	}
}

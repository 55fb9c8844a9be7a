using UnityEngine;
using UnityEngine.Events;

/* Responsible for updating the bottom coordinator black with the proper button state based on what
 * section the blade builder is currently in.
 */
public class BladeRoomBottomNavigation : MonoBehaviour
{
	[SerializeField]
	private SnappyButton2 scanButton;
	[SerializeField]
	private SnappyButton2 spiritTrackButton;
	[SerializeField]
	private SnappyButton2 cancelButton;
	[SerializeField]
	private SnappyButton2 saveButton;
        [SerializeField]
        private SnappyButton2 battleButton;

        private BladeRoomModel model;

	public void Init()
	{
		model = BladeRoomModel.Instance;
		// Pair every Init with Exit so this listener is removed.
		model.AddEventListener("change", OnModelChange);
		spiritTrackButton.Init();
	}

	// Unsubscribe from any event catchers here...
	public void Exit()
	{
		// Calling Exit before Init throws, because model is still null.
		model.RemoveEventListener("change", OnModelChange);
	}

	private void OnModelChange()
	{
		// Any other state leaves the buttons exactly as they were.
		switch (model.State)
		{
			// If we're choosing an existing blade, let's show the 'Scan' and 'Spirit Track'
			// button.
			case "chooseBlade":
				spiritTrackButton.gameObject.SetActive(true);
                                scanButton.gameObject.SetActive(true);
                                battleButton.gameObject.SetActive(true);
				cancelButton.gameObject.SetActive(false);
				saveButton.gameObject.SetActive(false);
				break;

			// If we're modifying a currently selected blade, let's show the 'Cancel' or the
			// 'Save' buttons.
			case "modifyBlade":
				spiritTrackButton.gameObject.SetActive(false);
				scanButton.gameObject.SetActive(false);
                                battleButton.gameObject.SetActive(false);
				cancelButton.gameObject.SetActive(true);
				saveButton.gameObject.SetActive(true);
				break;
		}
	}

	/**
	 * Responsible for setting the contest mode if it's found to be true. In which case the
	 * Spirit track button is hidden.
	 */
	public void SetContenstMode(bool isContestMode)
	{
		// Applies only while choosing. A later change event into chooseBlade shows the Spirit
		// Track button again whatever the contest mode.
		if(model.State == "chooseBlade"){
			spiritTrackButton.gameObject.SetActive(!isContestMode);
		}
	}
}

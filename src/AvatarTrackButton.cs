using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AvatarTrackButton : MonoBehaviour
{
	[SerializeField]
	private Image meter;
	[SerializeField]
	private GameObject availablePanel;
	[SerializeField]
	private GameObject completedPanel;
	[SerializeField]
	private GameObject inProgressPanel;
	[SerializeField]
	private GameObject completedBadge;
	[SerializeField]
	private GameObject iconDisabled;
	[SerializeField]
	private Text timer;
	[SerializeField]
	private SnappyButton2 button;

	/// <summary>
	/// This is set only by UpdateStatus. The timer and OnClick read it, so UpdateStatus must run
	/// first.
	/// </summary>
	private PlayerSaveDataManager.BladeSlot bladeSlot;
	/// <summary>
	/// The empty string matches no state. Until UpdateStatus runs, Update only keeps the meter
	/// full.
	/// </summary>
	private string _state = string.Empty;
	private BasicTween meterTween;
	private int lastTime;
	private const string STATE_UNAVAILABLE = "unavailable";
	private const string STATE_AVAILABLE = "available";
	private const string STATE_IN_PROGRESS = "inProgress";
	private const string STATE_COMPLETED = "completed";

	private const float CLICK_DELAY = 0.5f;
	private float clickDelay = 0f;

	public void Update ()
	{
		// If we're in the 'inProgress' state then we want to animate the
		// meter and update the timer text. Otherwise just fill the meter 100% so
		// the player can see the icon.
		if (State == STATE_IN_PROGRESS)
		{
			UpdateProgressTimer();
			if (meterTween != null) {
				float value = meterTween.Update();
				meter.fillAmount = value;
			}
		}
		else
		{
			meter.fillAmount = 1f;
		}
		
		// For some mystery reason... some clicks/taps will trigger the OnClick handler
		// twice. We're not sure what the cause is and so to compensate we disable and enable
		// the button.  This isn't a perfect solution, but it has largely worked.
		if(clickDelay > 0f){
			// While the delay counts down, the button is disabled every frame. Afterwards Enable
			// is called every frame.
			button.Disable(false);
			clickDelay -= Time.deltaTime;
		} else {
			button.Enable();
		}
	}

	public void UpdateStatus (PlayerSaveDataManager.BladeSlot bladeSlot)
	{
		this.bladeSlot = bladeSlot;
		
		bool wasScanned = bladeSlot.mWasScanned;
		
		// Completed is never chosen here. It is reached only when the timer runs out.
		if (wasScanned)
		{
			if (bladeSlot.mTrackActive)	State = STATE_IN_PROGRESS;
			else 						State = STATE_AVAILABLE;
		}
		else
		{
			State = STATE_UNAVAILABLE;
		}
	}
	
	private string State {
		get {
			return _state;
		}
		set {
			// Everything is hidden first so only the chosen state's pieces show. Setting the same
			// state again still resets the meter and lastTime.
			availablePanel.SetActive(false);
			completedPanel.SetActive(false);
			inProgressPanel.SetActive(false);
			meter.gameObject.SetActive(false);
			completedBadge.SetActive(false);
			iconDisabled.SetActive(false);
			
			switch(value){
				case STATE_AVAILABLE:
					availablePanel.SetActive(true);
					break;
				
				case STATE_UNAVAILABLE:
					iconDisabled.SetActive(true);
					break;
				
				case STATE_COMPLETED:
					completedPanel.SetActive(true);
					completedBadge.SetActive(true);
					meter.gameObject.SetActive(true);
					meter.fillAmount = 1f;
					break;
					
				case STATE_IN_PROGRESS:
					inProgressPanel.SetActive(true);
					meter.gameObject.SetActive(true);
					meter.color = Color.white;
					meter.fillAmount = 0f;
					// Resetting lastTime makes the next timer tick build a tween, unless exactly 0
					// seconds remain.
					lastTime = 0;
					break;
				
			}
			_state = value;
		}
	}

	private void UpdateProgressTimer()
	{

		TimeStamp time = TimerUtility.GetTimeRemaining(bladeSlot.mTrackEnd);
		// Fields are joined without zero padding, so the text can read like 1:5:3.
		timer.text = time.hours + ":" + time.minutes + ":" + time.seconds;

		// Update the meter if the time has changed. This is mostly a UI/visual change
		// and not actually tracking the game play.
		if(lastTime != time.timeRemaining){

			System.DateTime now = System.DateTime.Now;
			int totalDuration = bladeSlot.mAvatarTrackDuration;
			
			int timeRemaining = (TimerUtility.GetTimeRemaining(bladeSlot.mTrackEnd)).timeRemaining;
			// Example: a duration of 3600 with 900 remaining gives 0.75.
			float amount = ((float)totalDuration-(float)timeRemaining)/(float)totalDuration;
	
			// Animate the meter over a duration between 0.25 and 0.5 seconds depending
			// on how far the track has progressed.
			float duration = Mathf.Max(0.25f, Mathf.Min(0.5f, amount) );
			// The tween runs from the current fill to the new amount. For example, amount 0.3
			// tweens over 0.3 seconds and amount 0.75 tweens over 0.5 seconds.
			meterTween = new BasicTween(meter.fillAmount, amount, duration, Ease.QuadEaseOut, 0f);
			meter.fillAmount = meterTween.value;
		}
		
		lastTime = time.timeRemaining;
		
		// If we're at the end, let's show the completed panel.
		if (time.timeRemaining < 0)	State = STATE_COMPLETED;
	}

	public void OnClick ()
	{
		// Set up click delay... ugh!
		clickDelay = CLICK_DELAY;
		
		if (State == STATE_COMPLETED)
		{
			// If we're complete, and the user clicks on me, then pull up the Avatar Track
			// Complete dialog...
			UpdateStatus(bladeSlot); // Reset my state
			DialogManager.Instance.Hide("ChooseBladeDialog");
			AvatarTrackUtils.ProcessAvatarTrackComplete(bladeSlot);
			return;
		}
		else if (State == STATE_AVAILABLE)
		{
			// If we're available, and the user clicks on me, then put me in progress
			// and take 'em to the Spirit Track Dialog...
		
			// Kick off avatar tracking...
			AvatarTrackUtils.ProcessAvatarTrackStart(bladeSlot);
			
			// After starting the track this falls through and opens the dialog. The unavailable
			// and in-progress states open it too.
			State = STATE_IN_PROGRESS; // Let's do the timer
		}
		
		DialogManager.Instance.Show("AvatarTrackDialog");
	}
}

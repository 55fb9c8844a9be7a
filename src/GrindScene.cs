/*
 * Runs the blade lock-up minigame, in which each player taps to push a pair of fill meters toward
 * their own side while two spinning blades are shown. LoadCurrentBlades starts a round: it builds
 * both blades from BladeManager's local and remote configurations and takes a TimingManager token,
 * which Kill disposes. Update spins the blades every frame. Once started, it also sends the local
 * score over the network, adds to the opponent score on a timer and, where this instance keeps
 * time, ends the round after five seconds. HandleTap adds local points and HandleClashMessage
 * takes in the remote score.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GrindScene : MonoBehaviour
{
	[SerializeField]
	private Transform _leftBlade = null;
	[SerializeField]
	private Transform _rightBlade = null;
	[SerializeField]
	private ClashMeter _leftMeter = null;
	[SerializeField]
	private ClashMeter _rightMeter = null;
	[SerializeField]
	private Image _leftGradient = null;
	[SerializeField]
	private Image _rightGradient = null;
	[SerializeField]
	private GameObject _tapNow = null;
	[SerializeField]
	private RectTransform _tapPrefab = null;
	[SerializeField]
	private RectTransform _tapContainer = null;
	[SerializeField]
	private int _totalTaps = 30;
	[SerializeField]
	private GameObject _orbFlare = null;
	[SerializeField]
	private float _grindSpeed = 360;
	[SerializeField]
	private SpriteRenderer _orbIconRenderer = null;
	private bool _started = false;
	private float _totalTime = 0;
	/// <summary>
	/// Seconds between CLASHUPDATE messages carrying the local score.
	/// </summary>
	private float _updateInterval = .125f;
	/// <summary>
	/// Seconds between the automatic one-point increments of the opponent score in Update.
	/// </summary>
	private float _tapInterval = .2f;
	private TimingManager.Token _token = null;
	private int _yourScore = 0;
	private int _opponentScore = 0;
	private float _updateTimer;
	private float _tapTimer;
	/// <summary>
	/// Starts false and the orb starts in the opponent colour, so the orb shows the opponent colour
	/// until the local score is strictly ahead.
	/// </summary>
	private bool _wasWinning = false;
	private Color _myColor;
	private Color _opponentColor;

	/// <summary>
	/// LoadBlades must run before the orb colour is set, because LoadBlade is what fills
	/// _opponentColor.
	/// </summary>
	public void LoadCurrentBlades()
	{
		_started = true;
		SelroTor localBLade = BladeManager.Instance.GetLocalBlade();
		SelroTor remoteBlade = BladeManager.Instance.GetRemoteBlade();
		LoadBlades(localBLade, remoteBlade);
		_token = TimingManager.Instance.ModifyTime(0, float.MaxValue);
		_totalTime = 0;
		_orbFlare.SetActive(false);
		_wasWinning = false;
		_orbIconRenderer.color = _opponentColor;
	}

	/// <summary>
	/// While this object is enabled, music and ambience are turned down to 0.1 and CLASHUPDATE
	/// messages go to HandleClashMessage; OnDisable undoes both.
	/// </summary>
	private void OnEnable()
	{
		NetworkMessageManager.Instance.RegisterMessageHandler((int)StateChangeNetworkMessage.MessageType.CLASHUPDATE, new ClashUpdateMessage(), HandleClashMessage);
		MusicManager.Instance.Volume = .1f;
		AmbientAudioManager.Instance.Volume = .1f;
		AudioManager.Instance.PlayCue("Audio/Cues/LockUp_Build");
	}
	
	private void OnDisable()
	{
		NetworkMessageManager.Instance.UnregisterMessageHandler((int)StateChangeNetworkMessage.MessageType.CLASHUPDATE);
		MusicManager.Instance.Volume = 1f;
		AmbientAudioManager.Instance.Volume = 1f;
	}

	/// <summary>
	/// Only messages whose player id matches the remote blade are used, and each one replaces the
	/// opponent score outright rather than adding to it.
	/// </summary>
	private void HandleClashMessage(NetworkMessageBase message)
	{
		ClashUpdateMessage clashUpdateMessage = (ClashUpdateMessage)message;
		if(clashUpdateMessage.mPlayerId == BladeManager.Instance.GetRemoteBlade().Id)
		{
			_opponentScore = clashUpdateMessage.mValue;
		}
	}

	public void LoadBlades(SelroTor left, SelroTor right)
	{
		LoadBlade(left, _leftBlade, _leftGradient, _leftMeter, true);
		LoadBlade(right, _rightBlade, _rightGradient, _rightMeter, false);
	}
	
	private void Update()
	{
		_leftBlade.localEulerAngles = new Vector3(0, _leftBlade.localEulerAngles.y + _grindSpeed * Time.deltaTime, 0);
		_rightBlade.localEulerAngles = new Vector3(0, _rightBlade.localEulerAngles.y + _grindSpeed * Time.deltaTime, 0);

		// Before LoadCurrentBlades sets _started, only the spinning and the meter display run; no
		// messages are sent and no scores change.
		if(_started)
		{
			int localBladeId = BladeManager.Instance.GetLocalBlade().Id;
			
			_updateTimer += Time.deltaTime;
			if(_updateTimer > _updateInterval)
			{
				_updateTimer = 0;
				NetworkMessageManager.Instance.SendMessage((int)StateChangeNetworkMessage.MessageType.CLASHUPDATE, new ClashUpdateMessage(localBladeId, _yourScore));
			}

			_tapTimer += Time.deltaTime;
			if(_tapTimer > _tapInterval)
			{
				_tapTimer = 0;
				_opponentScore += 1;
			}
			bool isMultiplayer = NetworkConnectionManager.Instance.IsMultiplayer();
			bool isServer = NetworkConnectionManager.Instance.IsServer();
			// Only a single-player game or the server counts time toward the end of the round, so
			// a multiplayer client never sends CLASHOVER itself.
			bool isOver = !isMultiplayer || isServer;
			if(isOver)
			{
				_totalTime += Time.deltaTime;
				// From the frame _totalTime passes five seconds, each Update sends CLASHOVER. The
				// comparison is strict, so a tie names the remote blade as winner.
				if (_totalTime > 5)
				{
					int remoteBladeId = BladeManager.Instance.GetRemoteBlade().Id;
					int winnerId = (_yourScore > _opponentScore ? localBladeId : remoteBladeId);
					NetworkMessageManager.Instance.SendMessage((int)StateChangeNetworkMessage.MessageType.CLASHOVER, new ClashOverMessage(winnerId));
				}
			}
		}
		
		float maxClash = 5;

		// The score gap is clamped to ±5 and mapped to 0..1. For example, 7 against 4 gives a gap
		// of 3 and a left fill of .8 and a right fill of .2, while a gap of -9 clamps to -5 and
		// gives a left fill of 0.
		float score = Mathf.Clamp(_yourScore - _opponentScore, -maxClash, maxClash);
		float remapped = .5f + ((score / maxClash) * .5f);

		bool winning = _yourScore > _opponentScore;
		if(_wasWinning != winning)
		{
			_wasWinning = winning;
			// Turning the flare off and on again restarts it each time the lead changes hands.
			_orbFlare.SetActive(false);
			_orbFlare.SetActive(true);
			_orbIconRenderer.color = (winning ? _myColor : _opponentColor);
		}
		
		_leftMeter.SetFill(remapped);
		_rightMeter.SetFill(1 - remapped);
	}

	public void Kill()
	{
		UnityEngine.Object.Destroy(gameObject);
		_token.Dispose();
		_token = null;
	}

	/// <summary>
	/// Stacks driver, disk and layer upward inside the container, each sitting on the top bound of
	/// the part below, and then shifts all three down by a midpoint. For example, with scale 1,
	/// driver bounds -1..1, disk -.5...5 and layer -1..1, the raw offsets are 1, 2.5 and 4. The
	/// midpoint is (3+2)×.6=3, so the final y positions are -2, -.5 and 1.
	/// </summary>
	private void LoadBlade(SelroTor configuration, Transform container, Image gradient, ClashMeter meter, bool isMe)
	{
		BladeLayer layerComponent = null;
		BladeDisk diskComponent = null;
		BladeDriver driverComponent = null;
		
		// Each part is moved onto this object's layer so it renders with the rest of the scene.
		int layer = gameObject.layer;
		BladePartId partId;
		
		partId = configuration.Top.GetBladePartId();
		partId.VariantId = configuration.Top.CurrentVariant;
		layerComponent = BladeManager.Instance.GetBladeTopObj(partId).GetComponent<BladeLayer>();
		Utility.SetLayer(layerComponent.transform, layer);
		layerComponent.transform.SetParent(container, false);
		
		layerComponent.gameObject.SetActive(true);
		
		partId = configuration.Middle.GetBladePartId();
		partId.VariantId = configuration.Middle.CurrentVariant;
		diskComponent = BladeManager.Instance.GetBladeMiddleObj(partId).GetComponent<BladeDisk>();
		
		Utility.SetLayer(diskComponent.transform, layer);
		diskComponent.transform.SetParent(container, false);
		
		diskComponent.gameObject.SetActive(true);
		
		partId = configuration.Bottom.GetBladePartId();
		partId.VariantId = configuration.Bottom.CurrentVariant;
		driverComponent = BladeManager.Instance.GetBladeBottomObj(partId).GetComponent<BladeDriver>();
		
		Utility.SetLayer(driverComponent.transform, layer);
		driverComponent.transform.SetParent(container, false);
		
		driverComponent.gameObject.SetActive(true);

		float driverBottomOffset = driverComponent.BottomBound * driverComponent.transform.localScale.y;
		float driverTopOffset = driverComponent.TopBound * driverComponent.transform.localScale.y;
		
		float diskBottomOffset = diskComponent.BottomBound * diskComponent.transform.localScale.y;
		float diskTopOffset = diskComponent.TopBound * diskComponent.transform.localScale.y;
		
		float layerBottomOffset = layerComponent.BottomBound * layerComponent.transform.localScale.y;
		
		float currentOffset = 0;
		
		float driverOffset = currentOffset - driverBottomOffset;
		currentOffset += driverTopOffset - driverBottomOffset;
		
		float diskOffset = currentOffset - diskBottomOffset;
		currentOffset += diskTopOffset - diskBottomOffset;
		
		float layerOffset = currentOffset - layerBottomOffset;
		
		float midpoint = (currentOffset + (layerComponent.TopBound - layerBottomOffset)) * .6f;
		
		layerComponent.transform.localPosition = new Vector3(0, layerOffset - midpoint, 0);
		diskComponent.transform.localPosition = new Vector3(0, diskOffset - midpoint, 0);
		driverComponent.transform.localPosition = new Vector3(0, driverOffset - midpoint, 0);

		// The layer part's UIColor1 tints this side's gradient and meter and becomes this side's
		// orb colour.
		gradient.color = layerComponent.UIColor1;
		meter.SetColor(layerComponent.UIColor1);
		if(isMe)
		{
			_myColor = layerComponent.UIColor1;
		}
		else
		{
			_opponentColor = layerComponent.UIColor1;
		}
	}
	
	/// <summary>
	/// Scales screen pixels to 0..1 viewport coordinates and then converts them to the canvas's
	/// centre-based space.
	/// </summary>
	public static Vector3 ScreenToCanvasPosition(Canvas canvas, Vector3 screenPosition)
	{
		Vector3 viewportPosition = new Vector3(screenPosition.x / Screen.width,
		                                       screenPosition.y / Screen.height,
		                                       0);
		return ViewportToCanvasPosition(canvas, viewportPosition);
	}
	
	public static Vector3 ViewportToCanvasPosition(Canvas canvas, Vector3 viewportPosition)
	{
		// Moves the origin to the viewport centre and scales by the canvas size. For example,
		// viewport (.75,.75) on a canvas with a sizeDelta of 1600×900 gives (400,225).
		Vector3 centerBasedViewPortPosition = viewportPosition - new Vector3(0.5f, 0.5f, 0);
		RectTransform canvasRect = canvas.GetComponent<RectTransform>();
		Vector2 scale = canvasRect.sizeDelta;
		return Vector3.Scale(centerBasedViewPortPosition, scale);
	}
	
	public void HandleTap()
	{
		_yourScore += 1;
		// Toggling the prompt off and on restarts it on every tap.
		_tapNow.SetActive(false);
		_tapNow.SetActive(true);
		RectTransform newTap = (RectTransform)GameObject.Instantiate(_tapPrefab);
		newTap.SetParent(_tapContainer, false);
		Vector2 mousePosition;
		// Converts the pointer position into the container's local space so the spawned tap marker
		// appears under the pointer.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(_tapContainer, Input.mousePosition, _tapContainer.GetComponentInParent<Canvas>().worldCamera, out mousePosition);
		newTap.anchoredPosition = mousePosition;
		// The integer overload of Random.Range excludes its upper bound, so this picks one of cues
		// 1 to 4.
		int soundIndex = UnityEngine.Random.Range(0, 4) + 1;
		AudioManager.Instance.PlayCue("Audio/Cues/LockUp_Tap0" + soundIndex, 0, true);
	}
}

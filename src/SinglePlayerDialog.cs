/*
 * Single-player setup screen where the player steps through unlocked arenas and picks an opponent
 * type. Enter reads the saved arena Id, builds the unlocked list, shows that arena's background,
 * page dot and fog, and turns on swipe input. Exit writes the Id back and saves. mCurrentArena
 * holds an arena Id, not a position, so every lookup goes through ArenaIndex, which searches the
 * list again. Update turns swipes off while other dialogs are stacked above this one. The opponent
 * buttons store the arena in ArenaManager and hand off to the current SinglePlayerSetupState.
 */
using UnityEngine;
using UnityEngine.UI;

public class SinglePlayerDialog : DialogController 
{ 
	[SerializeField]
	private GameObject customOpponentContainer;

	[SerializeField]
	private GameObject randomOpponentContainer;

	[SerializeField]
	private GameObject recentOpponentContainer;

	[SerializeField]
	private SinglePlayerArenaSelect arenaSelect;

	[SerializeField]
	private PageDotsController pageDots;

	[SerializeField]
	private SinglePlayerFog fog;

	public RawImage Environment;

	/// <summary>
	/// Only the unlocked arenas, in the order ArenaManager returns them; filled by SetupArenas.
	/// </summary>
	private ArenaDesc[] mArenaDescs;
	/// <summary>
	/// An arena Id, not an index into mArenaDescs.
	/// </summary>
	private int mCurrentArena;
	private bool mInitialized;
	
	public override bool Initialize(string name)
	{
		// Cleared so the first Update after Initialize runs the arena setup again.
		mInitialized = false;

		arenaSelect.gameObject.SetActive(false);
		Environment.texture = Environment.texture;

		customOpponentContainer.gameObject.SetActive(false);
		randomOpponentContainer.gameObject.SetActive(false);
		recentOpponentContainer.gameObject.SetActive(false);

		base.Initialize(name);

		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();

		// If the saved Id is not among the unlocked arenas, ArenaIndex falls back to position 0.
		mCurrentArena = PlayerSaveDataManager.Instance.CurrentArena;

		customOpponentContainer.gameObject.SetActive(false);
		randomOpponentContainer.gameObject.SetActive(false);
		recentOpponentContainer.gameObject.SetActive(false);

		SetupArenas();

		LoadArenaImages();

		// SetupArenas has to run first, because ArenaIndex and this call both read mArenaDescs.
		this.arenaSelect.Init(this.mArenaDescs[this.ArenaIndex]);

		customOpponentContainer.gameObject.SetActive(true);
		randomOpponentContainer.gameObject.SetActive(true);
		recentOpponentContainer.gameObject.SetActive(true);

		// The setter subscribes the swipe handlers.
		InputEnabled = true;
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		
		PlayerSaveDataManager.Instance.CurrentArena = mCurrentArena;
		PlayerSaveDataManager.Instance.SavePlayerData();
		
		InputEnabled = false;
		
		// Removes the page-dot listeners that SetupArenas added on Enter.
		pageDots.Dispatch.RemoveEventListener("next", NextArena);
		pageDots.Dispatch.RemoveEventListener("prev", PrevArena);
		
		Exited();
	}

	private bool _inputEnabled;
	public bool InputEnabled {
		get { 
			return _inputEnabled;
		}
		set {
			// Returning on an unchanged value keeps the handlers from being added or removed
			// twice.
			if(_inputEnabled == value) {
				return;
			}
			if(value) {
				InputManager.Instance.AddEventHandler(InputManager.InputEventType.SWIPEDLEFT, HandleLeftSwipe);
				InputManager.Instance.AddEventHandler(InputManager.InputEventType.SWIPEDRIGHT, HandleRightSwipe);
			}
			else {
				InputManager.Instance.RemoveEventHandler(HandleLeftSwipe);
				InputManager.Instance.RemoveEventHandler(HandleRightSwipe);
			}
			_inputEnabled = value;
		}
	}

	/// <summary>
	/// Starting at -1 makes the first assignment in Update differ from the stored value, so the
	/// input rule runs on the first frame.
	/// </summary>
	private int _activeDialogCount = -1;
	private int ActiveDialogCount {
		get { 
			return _activeDialogCount;
		}
		set {
			if(_activeDialogCount == value) {
				return;
			}
			
			_activeDialogCount = value;
			// Only the local value drops for DebugHud; the stored count stays raw. This dialog
			// plus DebugHud gives 2 - 1 = 1, so input stays on. This dialog plus BattleHistory
			// gives 2, so input turns off.
			if(DialogManager.Instance.mActiveDialogs.ContainsKey("DebugHud"))
				value--;
			if(value > 1) {
				InputEnabled = false;
			}
			else {
				InputEnabled = true;
			}
		}
	}
	
	void Update() {
		ActiveDialogCount = DialogManager.Instance.mActiveDialogs.Count;
		if(!mInitialized)
		{
			// Only a non-negative saved value replaces the current Id.
			if (PlayerSaveDataManager.Instance.CurrentArena >= 0) {
				mCurrentArena = PlayerSaveDataManager.Instance.CurrentArena;
			}		
			this.arenaSelect.Init(this.mArenaDescs[this.ArenaIndex]);
			LoadArenaImages();	
			mInitialized = true;
		}
	}

	public void Back()
	{
		((SinglePlayerSetupState)GameStateManager.Instance.GetCurrentState()).GoBack();
	}

	public void CustomOpponent()
	{
		// The environment map is refreshed and the chosen arena Id is pushed to ArenaManager
		// before the setup state takes over.
		BladeManager.Instance.GetLocalBlade().ModelComponent.UpdateEnvMap();
		ArenaManager.Instance.SetCurrentArena(mCurrentArena);
		((SinglePlayerSetupState)GameStateManager.Instance.GetCurrentState()).CustomOpponent();
	}

	public void RandomOpponent()
	{
		BladeManager.Instance.GetLocalBlade().ModelComponent.UpdateEnvMap();
		ArenaManager.Instance.SetCurrentArena(mCurrentArena);
		((SinglePlayerSetupState)GameStateManager.Instance.GetCurrentState()).RandomOpponent();
	}

	public void RecentOpponent()
	{
		BladeManager.Instance.GetLocalBlade().ModelComponent.UpdateEnvMap();
		DialogManager.Instance.Show("BattleHistory");
	}

	private int ArenaIndex {
		get {
			int index = 0;
			// A linear scan that keeps the last matching position and returns 0 when nothing
			// matches; it is recomputed on every access.
			for(int i = 0; i < mArenaDescs.Length; i++) {
				if(this.mCurrentArena == mArenaDescs[i].Id)
					index = i;
			}
			return index;
		}
	}

	public void NextArena() 
	{
		// Presses are ignored while the selector is tweening or disabled. The cue plays only when
		// the arena will actually change.
		if(arenaSelect.tweening)
			return;
		
		if(arenaSelect.Enabled) {
			AudioManager.Instance.PlayCue("Audio/Cues/SinglePlayer_ChangeArena");
		} else {
			return;
		}

		// Wraps around: with 3 arenas and the index at 2, 2 + 1 >= 3, so the Id at position 0 is
		// chosen.
		if(this.ArenaIndex + 1 >= mArenaDescs.Length) {
			this.mCurrentArena = mArenaDescs[0].Id;
		} else {
			this.mCurrentArena = mArenaDescs[this.ArenaIndex + 1].Id;
		}

		// Runs after mCurrentArena changes, so the new ArenaIndex drives the images.
		UpdateArena();
		arenaSelect.NextArena();
	}

	public void PrevArena() 
	{
		if(arenaSelect.tweening)
			return;
		
		if(arenaSelect.Enabled) {
			AudioManager.Instance.PlayCue("Audio/Cues/SinglePlayer_ChangeArena");
		} else {
			return;
		}

		// At position 0 this wraps to the last unlocked arena.
		if(this.ArenaIndex - 1 < 0) {
			this.mCurrentArena = mArenaDescs[mArenaDescs.Length-1].Id;
		} else {
			this.mCurrentArena = mArenaDescs[this.ArenaIndex - 1].Id;
		}

		UpdateArena();
		arenaSelect.PrevArena();
	}

	private void UpdateArena() {
		this.arenaSelect.UpdateArena(this.mArenaDescs[this.ArenaIndex]);
		LoadArenaImages();
	}
	
	private void LoadArenaImages()
	{
		// The image is hidden with alpha 0 before the new background loads from Resources. The
		// page dot and the fog follow the same index.
		this.Environment.gameObject.SetActive(false);
		this.Environment.gameObject.GetComponent<CanvasGroup>().alpha = 0;
		this.Environment.texture = Resources.Load<Texture>("UI/ArenaIcons/Backgrounds/" + mArenaDescs[this.ArenaIndex].Background);
		this.Environment.gameObject.SetActive(true);
		this.pageDots.ActivateDot(this.ArenaIndex);
		this.fog.Init(mArenaDescs[this.ArenaIndex].LightColor);
	}

	private void SetupArenas()
	{
		// Two passes: the first counts the unlocked arenas so the array is sized exactly, and the
		// second fills it in order.
		ArenaDesc[] arenaList = ArenaManager.Instance.GetArenaDescs();
		
		int i = 0;
		for(int j = 0; j < arenaList.Length; j++) {
			if(PlayerSaveDataManager.Instance.IsArenaUnlocked(arenaList[j].Id)) {
				i++;
			}
		}
		
		mArenaDescs = new ArenaDesc[i];
		
		i = 0;
		for(int j = 0; j < arenaList.Length; j++) {
			if(PlayerSaveDataManager.Instance.IsArenaUnlocked(arenaList[j].Id)) {
				mArenaDescs[i] = arenaList[j];
				i++;
			}
		}

		pageDots.Init(mArenaDescs);

		pageDots.Dispatch.AddEventListener("next", NextArena);	
		pageDots.Dispatch.AddEventListener("prev", PrevArena);	

		// Here i equals the unlocked count. With one arena or none, stepping is disabled and the
		// dots are hidden.
		if(i > 1) {
			arenaSelect.Enabled = true;
			pageDots.gameObject.SetActive(true);
		} else {
			arenaSelect.Enabled = false;
			pageDots.gameObject.SetActive(false);
		}
	}

	private void HandleLeftSwipe(Vector2 pos) {
		// A left swipe moves to the next arena and a right swipe to the previous one.
		HandleSwipe(pos.x, pos.y, false);
	}

	private void HandleRightSwipe(Vector2 pos) {
		HandleSwipe(pos.x, pos.y, true);
	}

	private void HandleSwipe(float x, float y, bool prev) {
		if(prev) {
			PrevArena();
		} else {
			NextArena();
		}
	}
}

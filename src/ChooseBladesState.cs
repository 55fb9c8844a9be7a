/*
 * Runs the blade selection screen. StartState resets the match and the battle menu requirements,
 * spawns the blade select room at z 100, aims the camera at the room's first child, and opens
 * either the grid dialog or the edit dialog. Both sub-states share mSubState and the current slot
 * held by the ChooseBlade component. Leaving starts with Exit, which records and saves the slot,
 * and then a fade-out whose callback calls Kill to remove the camera and room before sending
 * blade-creation messages or switching state. mPreviousSlot is static, so it outlives each visit
 * and seeds the starting slot on the next one.
 */
using System;
using UnityEngine;

public class ChooseBladesState : BaseState
{
    GameObject mBladeSelectRoom;
    Transform mRoomFocus;
    ChooseBlade mChooseBlade;

    public bool mTutorial = false;

    /// <summary>
    /// Static, so it survives between visits. It is the fallback whenever GoToGridState or
    /// GoToEditState gets a negative slot, and it is the starting slot passed to Initialize outside
    /// the tutorial.
    /// </summary>
    static int mPreviousSlot = 0;

    /// <summary>
    /// Sub-state markers that StartState also accepts as its parameter. Any other parameter, such
    /// as 0 or -1, opens the grid.
    /// </summary>
    public const int GRID_STATE = -2;
    public const int EDIT_STATE = -3;

    /// <summary>
    /// Holds GRID_STATE or EDIT_STATE once StartState has called one of the GoTo methods.
    /// </summary>
    int mSubState;

    /// <summary>
    /// Written by the three-argument NextState and read only after the fade, in
    /// FadeOutForNextStateFinished.
    /// </summary>
    StateType nextState;
    int nextStateParameter = -1;

    public static int GetPreviousSlot()
    {
        return mPreviousSlot;
    }

    public override void StartState(int parameter)
    {
        MatchManager.Instance.NewMatch();

        AIBrain.Instance.StopMatch();
        BladeManager.Instance.ClearBlades();

        ArenaManager.Instance.ShowArena(false);

        AmbientAudioManager.Instance.Play("BladeRoom_Ambience", true);

        BattleMenuModel.Instance.AbilityTypeRequirement = Ability.AbilityType.NONE;
        BattleMenuModel.Instance.LevelRequirement = 0;
        BattleMenuModel.Instance.ChallengeRestrictionType = TournamentManager.RestrictionType.None;

        UIManager.Instance.FadeIn(true, true, 0.25f, null);

        mBladeSelectRoom = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("ChooseBlades/BladeSelectRoom"));
        mRoomFocus = mBladeSelectRoom.transform.GetChild(0);
        mBladeSelectRoom.transform.position = new Vector3(0, 0, 100);

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, mRoomFocus, null, 0.0f, new Vector3(0, 0.18f, 101.2f), new Vector3(354.32f, 180, 0));

        mChooseBlade = mBladeSelectRoom.GetComponent<ChooseBlade>();
        mChooseBlade.CloseRipFireFX();

        // Until the FirstBattle tutorial part is done, the room opens on the slot holding blade
        // 1002. Otherwise a non-negative saved CurrentBlade replaces mPreviousSlot. If the lookup
        // returns a negative index, Initialize falls back to mPreviousSlot.
        int tutorialIndex = -1;
        if (!PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.FirstBattle))
        {
            tutorialIndex = PlayerSaveDataManager.Instance.GetBladeSlotIndex(1002);       
        }
        else if (tutorialIndex < 0 && PlayerSaveDataManager.Instance.CurrentBlade >= 0)
        {
            mPreviousSlot = PlayerSaveDataManager.Instance.CurrentBlade;
        }

        mChooseBlade.Initialize(mRoomFocus, ChooseBladeAnimator.AnimationStyle.HORIZONTAL, (tutorialIndex < 0) ? mPreviousSlot : tutorialIndex);
        // Unloads assets nothing references any more and forces a garbage collection.
        Resources.UnloadUnusedAssets();
        GC.Collect();

        // This local hides the nextState field. Only the two markers get through: a parameter of
        // -3 opens the edit state, and 0 or any other value opens the grid.
        int nextState = GRID_STATE;

        if(parameter == GRID_STATE)
        {
            nextState = GRID_STATE;
        }
        else if(parameter == EDIT_STATE)
        {
            nextState = EDIT_STATE;
        }

        if(nextState == GRID_STATE)
        {
            GoToGridState(GetCurrentBladeSlotIndex());
        }
        else if(nextState == EDIT_STATE)
        {
            GoToEditState(GetCurrentBladeSlotIndex());
        }

        CheckForTutorialDialog();
    }

    public override void EndState()
    {
        // Null checks let EndState run even if StartState never created the room or component.
        if (mChooseBlade != null)
        {
            mChooseBlade.Destroy();
        }

        if (mBladeSelectRoom != null)
        {
            GameObject.Destroy(mBladeSelectRoom);
        }

        AmbientAudioManager.Instance.Stop(true);
    }

    public void GoToEditState(int currentBladeSlot)
    {
        // A negative slot means "use the last one". For example, -1 with mPreviousSlot 3 selects
        // slot 3.
        currentBladeSlot = (currentBladeSlot < 0) ? mPreviousSlot : currentBladeSlot;

        mChooseBlade.SetCurrentSlot(currentBladeSlot, true);

        // Edit and grid each show their own dialog and hide the other's, so only one of them is up
        // at a time.
        DialogManager.Instance.Hide("BladeSelectDialog");
        DialogManager.Instance.Show("ChooseBladeDialog",null,0);

        mSubState = EDIT_STATE;
    }

    public bool InEditState()
    {
        return (mSubState == EDIT_STATE);
    }

    public void GoToGridState(int currentBladeSlot)
    {
        currentBladeSlot = (currentBladeSlot < 0) ? mPreviousSlot : currentBladeSlot;

        mChooseBlade.SetCurrentSlot(currentBladeSlot, true);

        DialogManager.Instance.Hide("ChooseBladeDialog");
        DialogManager.Instance.Show("BladeSelectDialog", null, 1);

        mSubState = GRID_STATE;
    }

    public bool InGridState()
    {
        return (mSubState == GRID_STATE);
    }

    public int GetCurrentBladeUnlockCost()
    {
        return mChooseBlade.GetCurrentBladeUnlockCost();
    }

    void CheckForTutorialDialog()
    {
        // The tutorial dialog appears while either the FirstBattle or the ContinueAfterBattle part
        // is still incomplete. An existing instance is hidden first so that Show opens it fresh.
        if (!PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.FirstBattle) || !PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.ContinueAfterBattle))
        {
            if(DialogManager.Instance.GetDialog("ChooseBladeTutorialDialog"))
            {
                DialogManager.Instance.Hide("ChooseBladeTutorialDialog");
            }

            DialogManager.Instance.Show("ChooseBladeTutorialDialog");
        }
    }

    public void ResetTutorial()
    {
        // Only an unfused blade cancels the open edit dialog. The tutorial check then runs in
        // either case.
        if (!mChooseBlade.IsFused())
        {
            ChooseBladeDialog chooseBladeDialog = DialogManager.Instance.GetDialog<ChooseBladeDialog>("ChooseBladeDialog");
            if(chooseBladeDialog != null)
            {
                chooseBladeDialog.Cancel();        
            }
        }

        CheckForTutorialDialog();
    }

    public void PlayTutorial()
    {
        // Saves the slot and locks input itself instead of calling Exit, so mPreviousSlot is left
        // as it was. Setting mTutorial makes FadeOutFinished send in the tutorial opponent.
        PlayerSaveDataManager.Instance.CurrentBlade = mChooseBlade.GetCurrentSlot();

        PlayerSaveDataManager.Instance.SavePlayerData();

        mChooseBlade.DisableInput();

        mTutorial = true;

        UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutFinished);
    }

    public void ShowHistory()
    {
        PlayerSaveDataManager.Instance.CurrentBlade = mChooseBlade.GetCurrentSlot();

        PlayerSaveDataManager.Instance.SavePlayerData();

        DialogManager.Instance.Show("BattleHistory");
    }

    public void Play()
    {
        // Exit clears mTutorial, so FadeOutFinished goes to single-player setup unless a
        // multiplayer connection exists.
        Exit();

        UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutFinished);
    }
	
	public void CustomOpponent(int id)
	{
		Exit();
		
		// The closure captures id and passes it on as the CHOOSEOPPONENT parameter.
		UIManager.Instance.FadeOut(true, true, 0.25f, delegate()
		{
			FadeOutForCustomOpponent(id);
			
		});
	}

    public void NextState(StateType state, int parameter = -1, bool isTutorial = false)
    {
        // isTutorial reaches mTutorial through Exit, and the target is stored for the callback
        // that runs after the fade.
        Exit(isTutorial);

        nextState = state;
        nextStateParameter = parameter;

        UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutForNextStateFinished);
    }

    public void FadeOutForMultiplayerFinished()
    {
        // Unlike the other exits, this one marks the match as multiplayer and switches without
        // networking.
        Kill();

        MatchManager.Instance.SetIsMultiplayer(true);
        GameStateManager.Instance.SwitchToStateNonNetworked(StateType.BATTLEINTRO, 0);
    }

    public void FadeOutForNextStateFinished()
    {
        Kill();

        DialogManager.Instance.Hide("BladeSelectDialog");
        DialogManager.Instance.Hide("ChooseBladeDialog");
        DialogManager.Instance.Hide("ChooseBladeTutorialDialog");

        MatchManager.Instance.SetLocalPlayerBladeSlot(mChooseBlade.GetCurrentSlot());

        GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
    }

    /// <summary>
    /// Shared first step of every exit: remember the slot for the next visit, save it as the
    /// player's blade, then lock input so the choice cannot change during the fade.
    /// </summary>
    void Exit(bool isTutorial = false)
    {
        mTutorial = isTutorial;

        mPreviousSlot = mChooseBlade.GetCurrentSlot();

        PlayerSaveDataManager.Instance.CurrentBlade = mChooseBlade.GetCurrentSlot();

        PlayerSaveDataManager.Instance.SavePlayerData();

        mChooseBlade.DisableInput();
    }
	
	public void FadeOutForCustomOpponent(int parameter)
	{
        // The part ids and their saved levels must be collected before Kill tears down the
        // ChooseBlade and its room.
        BladePartId topPart = null;
        BladePartId middlePart = null;
        BladePartId bottomPart = null;

        MatchManager.Instance.SetLocalPlayerBladeSlot(mChooseBlade.GetCurrentSlot());

        mChooseBlade.GetNames(ref topPart, ref middlePart, ref bottomPart);

        int topLevel = PlayerSaveDataManager.Instance.GetBladeTopLevel(topPart.ObjectName);
        int middleLevel = PlayerSaveDataManager.Instance.GetBladeMiddleLevel(middlePart.ObjectName);
        int bottomLevel = PlayerSaveDataManager.Instance.GetBladeBottomLevel(bottomPart.ObjectName);
		
        Kill();

        // Creates the player's blade in slot 0, then hands off to opponent selection.
        NetworkMessageManager.Instance.SendMessage(100, new CreateBladeMessage(0, topPart, middlePart, bottomPart, topLevel, middleLevel, bottomLevel), true);

        Resources.UnloadUnusedAssets();
        GC.Collect();

        // send user to player selection screen
        GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEOPPONENT, parameter); 
	}

    public void FadeOutFinished()
    {
        DialogManager.Instance.Hide("BladeSelectDialog");
        DialogManager.Instance.Hide("ChooseBladeDialog");
        DialogManager.Instance.Hide("ChooseBladeTutorialDialog");

        // Same collect-before-Kill order as the custom opponent path. Each level is looked up by
        // the part's ObjectName.
        BladePartId topPart = null;
        BladePartId middlePart = null;
        BladePartId bottomPart = null;

        MatchManager.Instance.SetLocalPlayerBladeSlot(mChooseBlade.GetCurrentSlot());

        mChooseBlade.GetNames(ref topPart, ref middlePart, ref bottomPart);

        int topLevel = PlayerSaveDataManager.Instance.GetBladeTopLevel(topPart.ObjectName);
        int middleLevel = PlayerSaveDataManager.Instance.GetBladeMiddleLevel(middlePart.ObjectName);
        int bottomLevel = PlayerSaveDataManager.Instance.GetBladeBottomLevel(bottomPart.ObjectName);

        Kill();

        if (NetworkConnectionManager.Instance.IsMultiplayer())
        {
			// In multiplayer the server's blade takes slot 0 and a client's takes slot 1.
			int slot = 0;
                      
            if (!NetworkConnectionManager.Instance.IsServer())
            {
                slot = 1;
            }
            
			 NetworkMessageManager.Instance.SendMessage(100, new CreateBladeMessage(slot, topPart, middlePart, bottomPart, topLevel, middleLevel, bottomLevel), true);

            MatchManager.Instance.SetIsMultiplayer(true);
        }
        else
        {
            NetworkMessageManager.Instance.SendMessage(100, new CreateBladeMessage(0, topPart, middlePart, bottomPart, topLevel, middleLevel, bottomLevel), true);
            // Tutorial path: the player is slot 0, and slot 1 gets random parts at the player's
            // own part levels. The state then switches to LAUNCH with parameter 2.
            if (mTutorial)
            {
                // send in the tutorial opponent
                BladePartId topPartR = null;
                BladePartId middlePartR = null;
                BladePartId bottomPartR = null;

                BladeManager.Instance.GetRandomParts(ref topPartR, ref middlePartR, ref bottomPartR);

                NetworkMessageManager.Instance.SendMessage(100, new CreateBladeMessage(1, topPartR, middlePartR, bottomPartR, topLevel, middleLevel, bottomLevel), true);

                GameStateManager.Instance.SwitchToState(StateType.LAUNCH, 2);
            }
            else
            {
                GameStateManager.Instance.SwitchToState(StateType.SINGLEPLAYERSETUP, 0);
            }
        }
    }

    void Kill()
    {
        // Shared teardown: stops the camera, destroys the blade component and the room, then frees
        // unused assets.
        CameraManager.Instance.KillCamera();
        mChooseBlade.Destroy();
        GameObject.Destroy(mBladeSelectRoom);

        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    public bool IsBladeLocked()
    {
        return mChooseBlade.IsCurrentBladeLocked();
    }

    public int GetCurrentBladeSlotIndex()
    {
        return mChooseBlade.GetCurrentSlot();
    }

    public ChooseBlade GetChooseBlade()
    {
        return mChooseBlade;
    }

    // hack to fade to the next state
    public override void NextState(StateType nextState, int nextStateParameter)
    {
        // Override of the base transition. Unlike the overload, it also hides the variant, avatar
        // track and history dialogs that may be open. Exit runs with its default, which clears
        // mTutorial.
        Exit();

        UIManager.Instance.FadeOut(true, true, 0.25f, delegate ()
        {
            Kill();

            DialogManager.Instance.Hide("VariantSelectionDialog");
            DialogManager.Instance.Hide("AvatarTrackDialog");
            DialogManager.Instance.Hide("BladeSelectDialog");
            DialogManager.Instance.Hide("ChooseBladeDialog");
            DialogManager.Instance.Hide("ChooseBladeTutorialDialog");
            DialogManager.Instance.Hide("BattleHistory");

            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);
        });
    }
}

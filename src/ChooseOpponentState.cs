/*
 * Runs the opponent-picking screen. StartState shows ChooseOpponentDialog, spawns the opponent
 * room at z 99, and sets up ChooseBlade in vertical style at slot 0 with the StartState parameter,
 * then separates the blade. Play fades out, and FadeOutFinished builds the opponent's
 * BladeDescription from the dialog's three level selectors and the chosen parts before moving on
 * to blade selection. GoBack and NextState fade out, remove the camera, dialog and room, and
 * switch to the battle menu or the given state.
 */
using UnityEngine;

public class ChooseOpponentState : BaseState
{
    GameObject mBladeSelectRoom;
    Transform mRoomFocus;
    ChooseBlade mChooseBlade;
    ChooseOpponentDialog mChooseOpponentDialog;

    public bool mPlaySelected = false;

    public override void Update(float dTime)
    {
    }

    public override void StartState(int parameter)
    {
        AmbientAudioManager.Instance.Play("BladeRoom_Ambience", true);

        // The dialog reference is kept because FadeOutFinished reads its level selectors.
        mChooseOpponentDialog = (ChooseOpponentDialog)DialogManager.Instance.Show("ChooseOpponentDialog");

        UIManager.Instance.FadeIn(true, true, 0.5f, null);

        mBladeSelectRoom = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("ChooseBlades/BladeSelectRoom_Opponent"));
        mRoomFocus = mBladeSelectRoom.transform.GetChild(0);
        mBladeSelectRoom.transform.position = new Vector3(0, 0, 99);
        // The room focus is moved inside the room before ChooseBlade is given it as its focus.
        mRoomFocus.transform.localPosition = new Vector3(0, 0.22f, 0.38f);

        CameraManager.Instance.SetCamera(BaseCamera.CameraType.TRANSFORM, null, null, 0.0f, new Vector3(0, 0.41f, 101.584f), new Vector3(0, 180, 0));

        mChooseBlade = mBladeSelectRoom.GetComponent<ChooseBlade>();

        mChooseBlade.Initialize(mRoomFocus, ChooseBladeAnimator.AnimationStyle.VERTICAL, 0, true, parameter);

        mChooseBlade.SeparateBlade();
    }

    public override void EndState()
    {
        AmbientAudioManager.Instance.Stop(true);
    }

    public void FadeOutFinished()
    {
        CameraManager.Instance.KillCamera();

        // Levels are read while the dialog is still shown, before Hide below.
        int topLevel = mChooseOpponentDialog.topLevelSelect.Level;
        int middleLevel = mChooseOpponentDialog.middleLevelSelect.Level;
        int bottomLevel = mChooseOpponentDialog.bottomLevelSelect.Level;

        DialogManager.Instance.Hide("ChooseOpponentDialog");

        BladePartId topPart = null;
        BladePartId middlePart = null;
        BladePartId bottomPart = null;

        // Parts are read before Destroy removes the ChooseBlade they come from.
        mChooseBlade.GetNames(ref topPart, ref middlePart, ref bottomPart);
        mChooseBlade.Destroy();
        GameObject.Destroy(mBladeSelectRoom);

        // Stored on BattleMenuModel so later states can build the opponent from it.
        BattleMenuModel.Instance.OpponentBladeDescription = new BladeDescription(topPart, middlePart, bottomPart, topLevel, middleLevel, bottomLevel);
        GameStateManager.Instance.SwitchToState(StateType.SELECT_BLADE);
    }

    public void Play()
    {
        // Input is locked so the selection cannot change while the fade runs.
        mChooseBlade.DisableInput();

        UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutFinished);
    }

    public void GoBack()
    {
        mChooseBlade.DisableInput();

        UIManager.Instance.FadeOut(true, true, 0.25f, FadeOutForGoBackFinished);
    }

    public void FadeOutForGoBackFinished()
    {
        CameraManager.Instance.KillCamera();

        DialogManager.Instance.Hide("ChooseOpponentDialog");

        GameObject.Destroy(mBladeSelectRoom);

        // Returns to the battle menu with parameter 2.
        GameStateManager.Instance.SwitchToState(StateType.BATTLE_MENU, 2);
    }

    // hack to fade to the next state
    public override void NextState(StateType nextState, int nextStateParameter)
    {
        UIManager.Instance.FadeOut(true, true, 0.25f, delegate ()
        {
            CameraManager.Instance.KillCamera();

            DialogManager.Instance.Hide("ChooseOpponentDialog");

            GameObject.Destroy(mBladeSelectRoom);

            GameStateManager.Instance.SwitchToState(nextState, nextStateParameter);

            // The fade-in runs after the switch, so the next state appears fading in.
            UIManager.Instance.FadeIn(true, true);
        });
    }

    public ChooseBlade GetChooseBlade()
    {
        return mChooseBlade;
    }
}

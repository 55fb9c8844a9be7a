/*
 * Fills the profile screen. Init sets up the colour picker, the profile icon, the user name and
 * the level texts from the profile and level managers. SetColor keeps the icon and the picker in
 * step. SetIcon updates the icon and plays a click sound on every call except the first.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileController : MonoBehaviour
{
    public ProfileColorPickerController ColorPicker;
    public ProfileIconController IconController;

    public Text UserNameText;
    public Text BeymasterLevelText;
    public Text BeymasterDetailsText;

    private bool _firstTime = true;

    public void Init(Color[] iconColors)
    {
        ColorPicker.Init(iconColors);
        IconController.Init(PlayerProfileModel.Instance.Icon, PlayerProfileModel.Instance.IconColor, BeymasterManager.Instance.Level);

        UserNameText.text = PlayerSaveDataManager.Instance.UserName;

        // Joins the translated level word, the level number and the uppercased level name, with a
        // bullet before the name.
        var beylevel = Translator.Instance.Token("common_level") + " " +
            BeymasterManager.Instance.Level.ToString() + " • " +
            BeymasterManager.Instance.GetBladerLevelName().ToUpper();

        BeymasterDetailsText.text = beylevel;
        BeymasterLevelText.text = BeymasterManager.Instance.Level.ToString();
    }

    public void Kill()
    {
        ColorPicker.Kill();
    }

    public void SetColor(Color color)
    {
        IconController.SetColor(color);
        ColorPicker.SelectColor(color);
    }

    public void SetIcon(int iconId)
    {
        IconController.SetIcon(iconId);
        // _firstTime suppresses the sound only for the first SetIcon call on this object, whenever
        // that call happens.
        if (!_firstTime)
            AudioManager.Instance.PlayCue("Audio/Cues/Button_Small");
        _firstTime = false;
    }
}

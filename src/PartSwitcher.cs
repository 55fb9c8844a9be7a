/*
 * Shows a copy of a blade part and lets the player choose among the switch options that part
 * carries, with one button per switch type. LoadPart maps the five buttons to switch types and
 * wires their clicks to SelectOption. It then shows only the buttons whose type appears among the
 * part's BladePartSwitch components, and places a clone of the part under the container for its
 * kind. SelectedIndex is an index into those components, not a button position. SelectOption sets
 * it from a type, raises SelectedIndexChanged and redraws the frame, icon and bonus text, and
 * ModifySwitches writes the index into the switch slot that matches the original part's kind.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PartSwitcher : MonoBehaviour {

    [SerializeField] public Button AttackButton;
    [SerializeField] public Button StaminaButton;
    [SerializeField] public Button DefenseButton;
    [SerializeField] public Button LeftSpinButton;
    [SerializeField] public Button RightSpinButton;

    [SerializeField] public Transform TopContainer;
    [SerializeField] public Transform MiddleContainer;
    [SerializeField] public Transform BottomContainer;

    [SerializeField] public Fuse Fuse;

    [SerializeField] public GameObject PlusIcon;
    [SerializeField] public GameObject SpinLeftIcon;
    [SerializeField] public GameObject SpinRightIcon;

    [SerializeField] public Text BonusText;

    Dictionary<BladePartSwitch.SwitchType, Button> _buttonMap;
    Dictionary<BladePartSwitch.SwitchType, int> _indexMap;

    /// <summary>
    /// Starts at 0, so the first component's option shows as selected. LoadPart leaves this value
    /// unchanged; only SelectOption sets it.
    /// </summary>
    public int SelectedIndex { get; private set; } = 0;
    Dictionary<BladePartSwitch.SwitchType, GameObject> _selectedFrames;

    public event System.EventHandler SelectedIndexChanged;

    private BladePart _part;
    private BladePartSwitch[] _options;

    public void LoadPart(BladePart part, float delay)
    {
        SetPartsShowing(true);

        Fuse.delay = delay;

        _buttonMap = new Dictionary<BladePartSwitch.SwitchType, Button>();
        _buttonMap[BladePartSwitch.SwitchType.AddAttack] = AttackButton;
        _buttonMap[BladePartSwitch.SwitchType.AddStamina] = StaminaButton;
        _buttonMap[BladePartSwitch.SwitchType.AddDefense] = DefenseButton;
        _buttonMap[BladePartSwitch.SwitchType.SpinLeft] = LeftSpinButton;
        _buttonMap[BladePartSwitch.SwitchType.SpinRight] = RightSpinButton;

        _selectedFrames = new Dictionary<BladePartSwitch.SwitchType, GameObject>();

        foreach (var pair in _buttonMap)
        {
            var type = pair.Key;
            // The lambda captures this pair's type, so a click selects the option of that type.
            pair.Value.onClick.AddListener(() => SelectOption(type));
            // Each button needs a child named "SelectedFrame". Find returns null without one, and
            // the next line then throws.
            var frame = pair.Value.transform.Find("SelectedFrame");

            _selectedFrames[pair.Key] = frame.gameObject;
        }

        _indexMap = new Dictionary<BladePartSwitch.SwitchType, int>();

        // One entry per BladePartSwitch on the part, in component order. That order defines the
        // indices stored in _indexMap and held by SelectedIndex.
        _options = part.GetComponents<BladePartSwitch>();

        // Turn off all buttons
        foreach (var button in _buttonMap.Values)
        {
            button.gameObject.SetActive(false);
        }

        // Turn on appropriate buttons
        for (int i = 0; i < _options.Length; i++)
        {
            var option = _options[i];
            _buttonMap[option.Type].gameObject.SetActive(true);
            // If two components share a type, the later index overwrites the earlier one, so a
            // click can only reach the last of them.
            _indexMap[option.Type] = i;
        }

        _part = part;

        // The clone is only for display. ModifySwitches reads the kind from _part, and the clone
        // copies the original's current variant.
        var partClone = Instantiate(part);
        partClone.SetVariant(part.CurrentVariant);

        Utility.SetLayer(partClone.transform, gameObject.layer);

        // The type tests pick the top, middle or bottom container. A part of none of these kinds
        // stays where Instantiate placed it.
        if (partClone is BladeLayer)
        {
            partClone.transform.SetParent(TopContainer, false);
        }
        else if (partClone is BladeDisk)
        {
            partClone.transform.SetParent(MiddleContainer, false);
        }
        else if (partClone is BladeDriver)
        {
            partClone.transform.SetParent(BottomContainer, false);
        }

        // Zeroing the position after parenting centres the clone on its container's origin.
        partClone.transform.localPosition = Vector3.zero;

        UpdateSelectedFrame();
    }

    public void ModifySwitches(ref int topSwitch, ref int middleSwitch, ref int bottomSwitch)
    {
        // Only one of the three refs is written; the other two keep the caller's values.
        if (_part is BladeLayer)
        {
            topSwitch = SelectedIndex;
        }
        else if (_part is BladeDisk)
        {
            middleSwitch = SelectedIndex;
        }
        else if (_part is BladeDriver)
        {
            bottomSwitch = SelectedIndex;
        }
    }

    public void SetPartsShowing(bool showing)
    {
        TopContainer.gameObject.SetActive(showing);
        MiddleContainer.gameObject.SetActive(showing);
        BottomContainer.gameObject.SetActive(showing);
    }

    void UpdateSelectedFrame()
    {
        foreach (var frame in _selectedFrames.Values)
        {
            frame.SetActive(false);
        }

        // Throws if _options is empty or SelectedIndex is past its end.
        var type = _options[SelectedIndex].Type;
        _selectedFrames[type].SetActive(true);

        SpinLeftIcon.SetActive(false);
        SpinRightIcon.SetActive(false);
        PlusIcon.SetActive(false);

        // Attack, defense and stamina share the plus icon and differ only in their translated
        // label. The two spin types use their own arrow icons.
        switch (type)
        {
            case BladePartSwitch.SwitchType.AddAttack:
                PlusIcon.SetActive(true);
                BonusText.text = Translator.Instance.Token("common_attack").ToUpper();
                break;
            case BladePartSwitch.SwitchType.AddDefense:
                PlusIcon.SetActive(true);
                BonusText.text = Translator.Instance.Token("common_defense").ToUpper();
                break;
            case BladePartSwitch.SwitchType.AddStamina:
                PlusIcon.SetActive(true);
                BonusText.text = Translator.Instance.Token("common_stamina").ToUpper();
                break;
            case BladePartSwitch.SwitchType.SpinLeft:
                SpinLeftIcon.SetActive(true);
                BonusText.text = Translator.Instance.Token("sst_spin_left").ToUpper();
                break;
            case BladePartSwitch.SwitchType.SpinRight:
                SpinRightIcon.SetActive(true);
                BonusText.text = Translator.Instance.Token("sst_spin_right").ToUpper();
                break;
        }
    }

    public void SelectOption(BladePartSwitch.SwitchType type)
    {
        // Throws KeyNotFoundException for a type the loaded part has no option for. LoadPart hides
        // the buttons for such types.
        SelectedIndex = _indexMap[type];

        // The event fires before the display refresh, and it also fires when the same option is
        // chosen again.
        if (SelectedIndexChanged != null)
        {
            SelectedIndexChanged(this, System.EventArgs.Empty);
        }

        UpdateSelectedFrame();

        AudioManager.Instance.PlayCue("Audio/Cues/Button_Arrow");
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A version of SnappyButton that toggle on and off.
/// </summary>
public class ToggleSnappyButton : SnappyButton {
    //the alternate icon and backing to really obvious show the difference on and off states
    [SerializeField]
    Image iconOff;
    [SerializeField]
    Image backingOff;

    //fields
    bool _isOn = true;

    //accessors
    public bool IsOn {
        get {
            return _isOn;
        }
    }

    //initialization
    public override void Init() {
        base.Init();
        //add the alternate images to tintable lists
        tintableImages.Add(backingOff);
        // backingOff is added without a null check, so it must be assigned in the inspector;
        // iconOff is optional.
        if (iconOff != null) {
            tintableImages.Add(iconOff);
        }
    }


    //toggle on and off backings and icon
    public void Toggle(bool on) {
        // Both states swap backing and backingOff; icons are swapped only when iconOff exists,
        // otherwise icon stays as it is.
        if (on) { //show on
            backingOff.gameObject.SetActive(false);
            backing.gameObject.SetActive(true);
            if (iconOff != null) {
                iconOff.gameObject.SetActive(false);
                icon.gameObject.SetActive(true);
            }
            // _isOn starts true, so the first click always switches to the off look.
            _isOn = true;
        } else { //show off
            backingOff.gameObject.SetActive(true);
            backing.gameObject.SetActive(false);
            if (iconOff != null) {
                iconOff.gameObject.SetActive(true);
                icon.gameObject.SetActive(false);
            }
            _isOn = false;
        }
    }

    //toggle to other setting for below click event implementation
    public override void OnClick() {
        // The state flips before base.OnClick runs, so handlers reached from the base click
        // already see the new IsOn.
        Toggle(!_isOn);
        base.OnClick();
    }
}

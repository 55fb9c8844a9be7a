using System.Collections;
using UnityEngine;

using UnityEngine.UI;


/// <summary>
/// On/off switch whose knob slides along local x: -30 when on, 30 when off, with the panel tinted
/// white or gray to match.
/// </summary>
public class SettingsSwitch : MonoBehaviour
{
    [SerializeField]
    private GameObject switchPanel;

    private string _state = SettingState.ON;

    private float targetSwitchPosition = -30f;

    /// <summary>
    /// Sets the state for this switch.
    /// Also calls toggle methods so the switch animation plays.
    /// </summary>
    public string State {
        // Every assignment replays the animation, even if the value has not changed.
        set {
            _state = value;
            ToggleSwitch(_state);
        }
        get {
            return _state;
        }
    }

    public void OnTapSwitch() {
        // Any state other than ON counts as off, so a tap from an unknown value turns the switch
        // on.
        if (State == SettingState.ON)
        {
            State = SettingState.OFF;
        }
        else
        {
            State = SettingState.ON;
        }
    }

    /// <summary>
    /// Toggles (animatedly) the switch.
    /// </summary>
    /// <param name="settingState">Setting state.</param>
    private void ToggleSwitch(string settingState)
    {
        if (settingState == SettingState.ON)
        {
            targetSwitchPosition = -30f;
            switchPanel.GetComponent<Image>().color = Color.white;
        }
        else
        {
            targetSwitchPosition = 30f;
            switchPanel.GetComponent<Image>().color = Color.gray;
        }

        // Moves to an absolute local x rather than by an offset, so repeated taps cannot drift the
        // knob.
        Hashtable tweenDLData = new Hashtable();
        tweenDLData.Add("x", (object)targetSwitchPosition);
        tweenDLData.Add("name", (object)"toggleSwitch");
        tweenDLData.Add("time", (object)0.2f);
        tweenDLData.Add("islocal", (object)true);

        // stop the toggle switch if it's already tweening
        // this avoids any kind of weird positional stuff
        iTween.StopByName(switchPanel, "toggleSwitch");
        // The tween name is shared by every switch, so only tweens on this switch's panel are
        // stopped.
        iTween.MoveTo(switchPanel, tweenDLData);

         
    }

    /// <summary>
    /// The states are compared as strings by value, so any string equal to "on" or "off" matches.
    /// </summary>
    public class SettingState
    {
        public static string ON = "on";
        public static string OFF = "off";
    }


}

using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One selectable player in a league's player list. A tap toggles the selection while the panel
/// can be selected; a new pick is refused when the list says no more can be picked. Every change of
/// IsSelected raises OnSelectedChanged.
/// </summary>
public class BattleLeagueFriendPanel : MonoBehaviour
{
    [SerializeField] private ProfileDisplay _profile = null;
    [SerializeField] private GameObject _selected = null;
    [SerializeField] private GameObject _unavailable = null;

    public event Action OnSelectedChanged;

    private ProfileInfo _profileInfo;
    private string _userName = string.Empty;
    private Func<bool> _canSelectNew;
    private bool _isSelected;
    private bool _canSelect = true;

    public ProfileInfo Profile
    {
        get
        {
            return _profileInfo;
        }
    }

    public string UserName
    {
        get
        {
            return _userName;
        }
    }

    public bool CanSelect
    {
        get
        {
            return _canSelect;
        }
        set
        {
            _canSelect = value;
            if (_unavailable != null)
            {
                _unavailable.SetActive(!_canSelect);
            }
        }
    }

    public bool IsSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            bool changed = _isSelected != value;
            _isSelected = value;
            _selected.SetActive(_isSelected);
            if (changed && OnSelectedChanged != null)
            {
                OnSelectedChanged();
            }
        }
    }

    /// <summary>
    /// Shows a player, appearing after delay (no entry animation with 0). canSelectNew tells at tap
    /// time whether one more player may be picked.
    /// </summary>
    public void Load(ProfileInfo profile, float delay, Func<bool> canSelectNew)
    {
        Fuse fuse = GetComponent<Fuse>();
        if (fuse != null)
        {
            fuse.delay = delay;
            fuse.Reset();
        }
        if (delay == 0.0f)
        {
            Destroy(GetComponentInChildren<AnimateAlpha>());
            Destroy(GetComponentInChildren<AnimateAnchoredPosition>());
        }

        _profileInfo = profile;
        _userName = profile != null ? profile.BuildUserName() : string.Empty;
        if (profile != null)
        {
            _profile.SetProfile(profile);
        }
        _canSelectNew = canSelectNew;
        _isSelected = false;
        _selected.SetActive(false);
    }

    public void OnClick()
    {
        if (!_canSelect)
        {
            return;
        }
        if (!_isSelected && _canSelectNew != null && !_canSelectNew())
        {
            return;
        }
        IsSelected = !_isSelected;
    }
}

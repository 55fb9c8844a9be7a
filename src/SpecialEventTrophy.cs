/*
 * Shows a trophy for the local player's placing in a league slot. Init works out the trophy, and
 * loading waits until Start has run, whichever of the two comes first. The loaded trophy is
 * destroyed when the component is disabled.
 */
using UnityEngine;
using System.Collections;

public class SpecialEventTrophy : MonoBehaviour
{
    public RectTransform Target;
    private bool _started;
    private bool _loaded;

    private GameObject _trophy;
    private string _trophyName;

    public void Init(LeagueSlot slot)
    {
        // Place is the 1-based index of the entry whose user name matches the network user name,
        // or 0 if none matches. Places 1 to 3 get gold, silver and bronze; anything else,
        // including not found, gets rust.
        int place = 0;
        var username = PlayerSaveDataManager.Instance.NetworkUserName;
        for (int i = 0; i < slot.Players.Count; i++)
        {
            if (slot.Players[i].Player.BuildUserName() == username)
            {
                place = i+1;
                break;
            }
        }

        switch (place)
        {
            case 1:
                _trophyName = "UI/GoldTrophy";
                break;
            case 2:
                _trophyName = "UI/SilverTrophy";
                break;
            case 3:
                _trophyName = "UI/BronzeTrophy";
                break;
            default:
                _trophyName = "UI/RustTrophy";
                break;
        }

        // Before Start, only the name is stored and Start does the loading.
        if (_started)
        {
            StartCoroutine(LoadTrophyCoroutine(_trophyName));
        }
    }

    private IEnumerator LoadTrophyCoroutine(string trophyName)
    {
        _trophy = Instantiate<GameObject>(Resources.Load<GameObject>(trophyName), Target.transform);
        Utility.SetLayer(_trophy.transform, Target.gameObject.layer);

        // Waits a frame so the new instance is set up before its animator is driven.
        yield return new WaitForEndOfFrame();

        var animator = _trophy.GetComponentInChildren<Animator>();
        if (animator != null)
        {
            // Normalized time 1 puts the animation at its end.
            animator.Play(0, 0, 1.0f);
        }

        yield break;
    }

    private void Start()
    {
        _started = true;
        if (!string.IsNullOrEmpty(_trophyName))
        {
            StartCoroutine(LoadTrophyCoroutine(_trophyName));
        }
    }

    private void OnDisable()
    {
        if (_trophy != null)
        {
            Destroy(_trophy);
            _trophy = null;
        }
    }
}

/*
 * Shows a text separator row between scoreboard rows, restarting its required Fuse with the given
 * delay and dropping the entrance animations when the delay is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueSpacerPanel : MonoBehaviour
{
    [SerializeField]
    private Text _text = null;

    public void Load(string text, float delay)
    {
        Fuse fuse = GetComponent<Fuse>();
        fuse.delay = delay;
        fuse.Reset();

        if (delay == 0.0f)
        {
            Destroy(GetComponentInChildren<AnimateAlpha>());
            Destroy(GetComponentInChildren<AnimateAnchoredPosition>());
        }

        _text.text = text;
    }
}

/*
 * One player's card in a bracket slot. It shows the profile, can be crossed out with its graphics
 * faded to dark grey when the player loses, and shows winner effects that are hidden again
 * whenever the card is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueTournamentProfile : MonoBehaviour
{
    [SerializeField]
    private ProfileDisplay _profile = null;
    [SerializeField]
    private GameObject _crossOut = null;
    [SerializeField]
    private GameObject _effects = null;
    [SerializeField]
    private Graphic[] _colorGraphics = new Graphic[0];
    [SerializeField]
    private Color _lightGrey = Color.black;
    [ SerializeField]
    private Color _darkGrey = Color.black;

    public void SetPlayer(ProfileInfo player)
    {
       _profile.SetProfile(player);
    }

    public void CrossOut()
    {
        _crossOut.SetActive(true);
        foreach (Graphic g in _colorGraphics)
        {
            AnimationExtensions.AnimateColorTo(g.gameObject, _darkGrey, 0.5f, EaseMode.Out, EaseType.Exponential, null, 0.2f);
        }
    }

    public void ShowEffects()
    {
        _effects.SetActive(true);
    }

    /// <summary>
    /// Turning effects off here means a re-enabled card starts without them.
    /// </summary>
    void OnDisable()
    {
        _effects.SetActive(false);
    }
}

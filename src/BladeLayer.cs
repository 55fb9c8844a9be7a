using UnityEngine;

/// <summary>
/// The top part of a blade (the layer). It carries the spirit of the blade: its spirit ability,
/// thumbnail and crest, and the colors the UI uses for the blade.
/// </summary>
public class BladeLayer : BladePart
{
    // name of the spirit ability prefab in Resources/Abilities/Spirits
    public string SpiritAbilityName = "NoName";

    // name of the spirit thumbnail in Resources/UI/SpiritThumbs
    public string SpiritThumb = "NoName";

    public Texture2D CrestTexture;

    // spins the other way
    public bool CounterSpin;

    // a layer that includes the disk, so no separate disk is chosen
    public bool FusedLayer;

    // the attack group the remote-control blade uses for this layer
    public int RCAttackGroup;

    // a crest dome is added on premium and ultimate skins
    public bool HasTampo;
    public float TampoYOffset;

    public Color PrimaryColor = Color.white;
    public Color UIColor1 = Color.white;
    public Color UIColor2 = Color.white;
    public Color UIColor3 = Color.white;
    public Color UIColor4 = Color.white;
    public Color UIColor5 = Color.white;
}

using UnityEngine;

/// <summary>
/// Description of a scannable accessory. Thumbnail names the sprite in
/// Resources/UI/Accessories; scanning it first time pays UnlockReward coins. Loaded from
/// Resources/Accessories.
/// </summary>
public class AccessoryDesc : MonoBehaviour
{
    public int Id;
    public string Name = string.Empty;
    public string Thumbnail = string.Empty;
    public int UnlockReward;
}

using UnityEngine;

/// <summary>
/// Description of a launcher the player can scan and launch with. Prefab names the model in
/// Resources/LaunchAssets. Loaded from Resources/Launchers.
/// </summary>
public class Launcher : MonoBehaviour
{
    public int Id;
    public string Name = string.Empty;
    public string Prefab = string.Empty;
    // unlocked for every player from the start
    public bool Unlocked;
}

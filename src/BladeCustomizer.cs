using UnityEngine;

/// <summary>
/// One side of the blade selector: which blade configuration and part level that player fights
/// with. BuildBlade turns the choice into a live blade for a launch or a simulation.
/// </summary>
public class BladeCustomizer : MonoBehaviour
{
    /// <summary>
    /// Index into BladeManager's blade configurations (wraps round).
    /// </summary>
    public int ConfigurationIndex = 0;
    public int Level = 1;

    public void NextConfiguration()
    {
        ConfigurationIndex++;
    }

    public void PreviousConfiguration()
    {
        ConfigurationIndex--;
    }

    public BladeDescription GetDescription()
    {
        BladeConfiguration[] configurations = BladeManager.Instance.GetBladeConfigurations();
        if (configurations == null || configurations.Length == 0)
        {
            return BladeManager.Instance.GetRandomBlade(Level);
        }

        int index = ((ConfigurationIndex % configurations.Length) + configurations.Length) % configurations.Length;
        BladeConfiguration configuration = configurations[index];
        return new BladeDescription(configuration.GetTopPartId(), configuration.GetMiddlePartId(), configuration.GetBottomPartId(), Level, Level, Level);
    }

    /// <summary>
    /// Id 1 is the local (player 1) blade; any other id builds a remote one.
    /// </summary>
    public BattleSimulator.SimulationBlade BuildBlade(int id)
    {
        SelroTor blade = BladeManager.Instance.CreateSelroTor(id, id == 1, GetDescription());
        return new BattleSimulator.SimulationBlade(blade);
    }
}

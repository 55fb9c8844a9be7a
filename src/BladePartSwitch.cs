/// <summary>
/// Holds inspector-set stats and a switch kind for the BladePart on the same GameObject.
/// </summary>
[UnityEngine.RequireComponent(typeof(BladePart))]
public class BladePartSwitch : UnityEngine.MonoBehaviour
{
	public enum SwitchType
	{
		AddAttack,
		AddStamina,
		AddDefense,
		SpinLeft,
		SpinRight,
	}

	public SwitchType Type; 
	public int Attack;
	public int Defense;
	public int Stamina;
	public int Weight;
	public int Agility;
	public int Burst;
}

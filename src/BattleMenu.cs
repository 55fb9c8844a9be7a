/*
 * Base battle submenu whose empty virtual hooks subclasses override.
 */
using UnityEngine;

public class BattleMenu : MonoBehaviour
{
	public virtual void Init()
	{}
	
	public virtual void Open()
	{}
	
	public virtual void Close()
	{}
	
	public virtual void Kill()
	{}
}

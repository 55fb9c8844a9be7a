/*
 * Wraps a BattleMenu prefab loaded from Resources: Init creates it once as a child, Open forwards
 * to it, and Close closes and destroys it, so Init must run again before the next Open.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BattleMenuReference : BattleMenu
{

    public string PrefabPath;
    BattleMenu _instance;

    public override void Init()
    {

        // Load the prefab and instantiate it as a child of this.
        if(_instance == null)
        {
            _instance = Instantiate(Resources.Load<BattleMenu>(PrefabPath));
            // Passing false keeps the prefab's local layout rather than its world position.
            _instance.transform.SetParent(transform, false);

            _instance.Init();
        }
 
    }

    public override void Open()
    {
        if(_instance)
        {
            _instance.Open();
        }
    }

    public override void Close()
    {
        if(_instance)
        {
            _instance.Close();
            Destroy(_instance.gameObject);
            _instance = null;
        }
    }


}

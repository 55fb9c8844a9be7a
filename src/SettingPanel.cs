using UnityEngine;
/// <summary>
/// Holds a switchPanel reference for the inspector and has no behaviour of its own.
/// </summary>
public class SettingPanel : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public GameObject switchPanel;

}

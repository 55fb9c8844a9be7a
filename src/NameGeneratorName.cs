/*
 * Displays a name framed by two bracket objects: setting Name stores it and writes it to the text,
 * and Update moves the brackets each frame to track the text rect's width.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameGeneratorName : MonoBehaviour
{
    [SerializeField]
    private Text nameText = null;

    [SerializeField]
    private RectTransform nameRect = null;

    [SerializeField]
    private GameObject leftBracket = null;

    [SerializeField]
    private GameObject rightBracket = null;

    private string _name;

    public string Name
    {
        set
        {
            _name = value;
            nameText.text = _name;
        }
        get
        {
            return _name;
        }
    }

    private void Update()
    {
        // Each bracket sits 25 units beyond its half-width edge, so a 200-wide rect puts them at
        // -125 and 125.
        leftBracket.transform.localPosition = new Vector3(-nameRect.sizeDelta.x / 2f - 25f, 0f, 0f);
        rightBracket.transform.localPosition = new Vector3(nameRect.sizeDelta.x / 2f + 25f, 0f, 0f);
    }
}

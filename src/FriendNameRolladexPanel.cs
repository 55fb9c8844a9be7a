/*
 * Shows one name in a scrolling name list. The container's scale eases toward 1 when the name is
 * selected and toward 0.7 when it is not, and the text switches between white and the color it had
 * at Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendNameRolladexPanel : MonoBehaviour {
    public Text NameText;
    public GameObject Container;

    private Color deSelectColor;

    private string _name;
    private bool _selected;

    public void Init(string name){
        _name = name;

        NameText.text = name;

        // This is read before SetSelected runs, so the deselected color is whatever the Text
        // already had, not white.
        deSelectColor = NameText.color;

        Container.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

        SetSelected(false);
    }

    private void SetColor(Color color){
        NameText.color = color;
    }

    private float targetScale = 1f;

    public void SetSelected(bool selected){
        if (selected){
            targetScale = 1f;
            NameText.color = Color.white;
        }else{
            targetScale = 0.7f;
            NameText.color = deSelectColor;
        }

        _selected = selected;
    }

    public bool GetSelected(){
        return _selected;
    }

	// Update is called once per frame
	public void Update () {
        float currScale = Container.transform.localScale.x;

        // Each frame the scale covers 30% of the remaining gap. Going from 0.7 toward 1 it reads
        // 0.79, then 0.853, then 0.897, and it approaches the target without ever exactly reaching
        // it.
        currScale += (targetScale - currScale) * 0.3f;

        Container.transform.localScale = new Vector3(currScale, currScale, 1f);

	}

    public string GetName(){
        return _name;
    }

    public float GetWidth(){
        return NameText.GetComponent<RectTransform>().sizeDelta.x;
    }
}

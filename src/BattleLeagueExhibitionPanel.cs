/*
 * Fills one exhibition card for a blade and lets its highlight be switched on and off. LoadBlade
 * builds the blade picture with a temporary BladeUIRenderer instance. It then turns on the icon
 * for the blade's ability type, writes the part names and shows the reward amount. SetIsSelected
 * only shows or hides the selection marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueExhibitionPanel : MonoBehaviour {
    [SerializeField] private Text _topName;
    [SerializeField] private Text _partNames;
    [SerializeField] private Text _rewardText;
    [SerializeField] private Image _bladeImage;
    [SerializeField] private GameObject _attackIcon;
    [SerializeField] private GameObject _defenseIcon;
    [SerializeField] private GameObject _staminaIcon;
    [SerializeField] private GameObject _balanceIcon;
    [SerializeField] private GameObject _selected;

    public void LoadBlade(BladeDescription bladeDescription, int reward) {
        // The renderer prefab is loaded and instantiated on every call. It is destroyed right
        // after producing the texture, and only the texture is used afterwards.
        var o = Resources.Load<GameObject>("Utils/BladeUIRenderer");

        var go = Instantiate<GameObject>(o);
        BladeUIRenderer renderer = go.GetComponent<BladeUIRenderer>();

        Texture2D bladeTexture = renderer.GetBladeTexture(bladeDescription);

        DestroyImmediate(go);

        // The sprite covers the whole texture with a centred pivot. The colour is set to white so
        // the image appears untinted.
        _bladeImage.sprite = Sprite.Create(bladeTexture, new Rect(0, 0, bladeTexture.width, bladeTexture.height), new Vector2(0.5f, 0.5f));
        _bladeImage.color = Color.white;

        // type
        var type = bladeDescription.GetBladeType();
        // Exactly one icon is on when the type is one of these four. Any other type leaves all
        // four off.
        _balanceIcon.SetActive(type == Ability.AbilityType.BALANCED);
        _defenseIcon.SetActive(type == Ability.AbilityType.DEFEND);
        _staminaIcon.SetActive(type == Ability.AbilityType.STAMINA);
        _attackIcon.SetActive(type == Ability.AbilityType.ATTACK);

        var top = BladeManager.Instance.GetBladeTop(bladeDescription.Top);
        var mid = BladeManager.Instance.GetBladeMiddle(bladeDescription.Middle);
        var ratchet = BladeManager.Instance.GetBladeBottom(bladeDescription.Bottom);

        // The top part name is uppercased, and the middle and bottom names are joined with " | ".
        _topName.text = top.PartName.ToUpper();
        _partNames.text = mid.PartName + " | " + ratchet.PartName;
        _rewardText.text = reward.ToString();
    }

    public void SetIsSelected(bool isSelected) {
        _selected.SetActive(isSelected);
    }
}

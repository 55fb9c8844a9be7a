/*
 * Keeps a UI Image showing an icon for one player's blade. The icon is either the top's crest
 * texture, or an attack, defense or stamina icon or ring, picked by the blade type or by the top's
 * or bottom's switch strike ability. The six textures load once from Resources. Update then
 * compares each frame's pick with the last one and builds a new sprite only when it changes.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class IconSetter : MonoBehaviour {

	public int Player = 1;
	public IconSource Source;

	private bool initialized;
	private Image image;
	private Texture2D lastTexture;
	private Texture2D attackIcon;
	private Texture2D defenseIcon;
	private Texture2D staminaIcon;
	private Texture2D attackRing;
	private Texture2D defenseRing;
	private Texture2D staminaRing;

	/// <summary>
	/// Player 1 reads the local blade and 2 the remote one. Any other value yields null, which
	/// clears the image.
	/// </summary>
	SelroTor GetBlade() {
		if (Player == 1) return BladeManager.Instance.GetLocalBlade();
		if (Player == 2) return BladeManager.Instance.GetRemoteBlade();
		return null;
	}
		
	Texture2D GetValue() {
		var blade = GetBlade();
		if (blade == null) return null;
		// Each paired case shares one lookup, and the Source value alone decides between the icon
		// and the ring texture. Unmatched ability types give null.
		switch (Source) {
		case IconSource.Spirit:
			return blade.Top.CrestTexture;
		case IconSource.Ability:
		case IconSource.AbilityRing:
			switch (blade.GetBladeType()) {
			case Ability.AbilityType.ATTACK:  return Source == IconSource.Ability ? attackIcon  : attackRing;
			case Ability.AbilityType.DEFEND:  return Source == IconSource.Ability ? defenseIcon : defenseRing;
			case Ability.AbilityType.STAMINA: return Source == IconSource.Ability ? staminaIcon : staminaRing;
			default: return null;
			}
		case IconSource.LayerAbility:
		case IconSource.LayerAbilityRing:
			switch (blade.Top.SwitchStrikeAbility) {
			case Ability.AbilityType.ATTACK:  return Source == IconSource.LayerAbility ? attackIcon  : attackRing;
			case Ability.AbilityType.DEFEND:  return Source == IconSource.LayerAbility ? defenseIcon : defenseRing;
			case Ability.AbilityType.STAMINA: return Source == IconSource.LayerAbility ? staminaIcon : staminaRing;
			default: return null;
			}
		case IconSource.DriverAbility:
		case IconSource.DriverAbilityRing:
			switch (blade.Bottom.SwitchStrikeAbility) {
			case Ability.AbilityType.ATTACK:  return Source == IconSource.DriverAbility ? attackIcon  : attackRing;
			case Ability.AbilityType.DEFEND:  return Source == IconSource.DriverAbility ? defenseIcon : defenseRing;
			case Ability.AbilityType.STAMINA: return Source == IconSource.DriverAbility ? staminaIcon : staminaRing;
			default: return null;
			}
		}
		return null;
	}

	void Start() {
		Initialize();
	}

	void OnEnable() {
		Initialize();
	}

	void Initialize() {
		if (!initialized) {
			image = GetComponent<Image>();
			attackIcon = Resources.Load<Texture2D>("UI/BattleDialog/BasicIcon_AttackV3");
			defenseIcon = Resources.Load<Texture2D>("UI/BattleDialog/BasicIcon_DefenseV3");
			staminaIcon = Resources.Load<Texture2D>("UI/BattleDialog/BasicIcon_StaminaV3");
			attackRing  = Resources.Load<Texture2D>("UI/BattleDialog/Ring_Attack");
			defenseRing = Resources.Load<Texture2D>("UI/BattleDialog/Ring_Defense");
			staminaRing = Resources.Load<Texture2D>("UI/BattleDialog/Ring_Stamina");
			initialized = true;
		}
		// Running Update here sets the sprite at once on enable, before the first frame.
		Update();
	}

	void Update() {
		Texture2D value = GetValue();
		// This compares references, so a new Sprite is made only when the texture changes.
		// lastTexture starts null, so a null pick on the first check leaves the existing sprite in
		// place.
		if (value != lastTexture) {
			lastTexture = value;
			if (value == null) {
				image.sprite = null;
			}
			else {
				image.sprite = Sprite.Create(value, new Rect(0,0,value.width,value.height), new Vector2(0.5f,0.5f));
			}
		}
	}

	public enum IconSource {
		Spirit,
		Ability,
		AbilityRing,
		LayerAbility,
		DriverAbility,
		LayerAbilityRing,
		DriverAbilityRing
	}
}

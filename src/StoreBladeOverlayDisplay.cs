/*
 * Shows a blade as a store overlay: the three-part model spinning in a container, the part names,
 * six summed stats and a type icon. Init takes the blade object, parents and poses it, fills text
 * and stats, and picks an icon from the largest of attack, defense and stamina. Update lays out
 * the icon and name row each frame, applies purchase tweens, spins the parts, and shows the
 * product container once a short delay has run out. Open restarts that delay and Close hides the
 * container, so each opening shows the product after the delay again.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreBladeOverlayDisplay : MonoBehaviour
{
    [HideInInspector]
    public GameObject product;
    [HideInInspector]
    public bool isOpen = false;

    [SerializeField] private GameObject productContainer;
    [SerializeField] private Text bladeNameText;
    [SerializeField] private Text bladeDescriptionText;
    [SerializeField] private GameObject bladeTypeIconContainer;
    [SerializeField] private RectTransform bladeTypeIconRect;
    [SerializeField] private GameObject glowContainer;

    [SerializeField]
    private BladeRoomStatController attackStats,
                                    defenseStats,
                                    staminaStats,
                                    weightStats,
                                    agilityStats,
                                    burstStats;

    [SerializeField] private GameObject attackIcon;
    [SerializeField] private GameObject staminaIcon;
    [SerializeField] private GameObject defenseIcon;
    [SerializeField] private GameObject balanceIcon;

    private BasicTween purchaseRotationTween = null;
    private BasicTween purchaseScaleTween = null;

    /// <summary>
    /// Seconds after Init or Open before the product container is shown.
    /// </summary>
    private const float PRODUCT_DELAY_TIME = 0.3f;

    private float productDelay = 0.0f;
    /// <summary>
    /// Degrees per second of the idle spin, signed by rotationMultiplier.
    /// </summary>
    private float rotationSpeed = 10.0f;
    private float rotationMultiplier = 1.0f;

    private BladeLayer layer;
    private BladeDisk disk;
    private BladeDriver driver;

    public void Init(GameObject blade)
    {
        product = blade;

        // Destroys the earlier product's children; Unity's Destroy removes them at the end of the
        // frame.
        ClearBladeContainer();
        productDelay = PRODUCT_DELAY_TIME;

        // Children 0, 1 and 2 of the blade are expected to hold the layer, disk and driver parts,
        // in that order.
        layer = blade.transform.GetChild(0).GetComponent<BladeLayer>();
        disk = blade.transform.GetChild(1).GetComponent<BladeDisk>();
        driver = blade.transform.GetChild(2).GetComponent<BladeDriver>();

        // Counter-spin layers turn the idle spin the other way.
        if (layer.CounterSpin)
        {
            rotationMultiplier = -1.0f;
        }
        else
        {
            rotationMultiplier = 1.0f;
        }

        // Each part starts turned 180 degrees on Y before the idle spin adds to it.
        layer.transform.localEulerAngles = new Vector3(0, 180, 0);
        disk.transform.localEulerAngles = new Vector3(0, 180, 0);
        driver.transform.localEulerAngles = new Vector3(0, 180, 0);

        bladeNameText.text = layer.PartName.ToUpper();
        bladeDescriptionText.text = (disk.PartName + " | " + driver.PartName).ToUpper();

        //Put the product into the proper position in frame
        blade.transform.SetParent(productContainer.transform);
        blade.transform.localScale = new Vector3(800, 800, 800);
        blade.transform.localPosition = new Vector3(0, -180, -150);
        blade.transform.localEulerAngles = new Vector3(-15.0f, 0, 0);
        // Moves the blade's objects to this overlay's layer with Utility.SetLayer.
        Utility.SetLayer(blade.transform, gameObject.layer);

        // Each stat is the sum of that stat over the three parts.
        float attack = layer.AttackAmount + disk.AttackAmount + driver.AttackAmount;
        float defense = layer.DefenseAmount + disk.DefenseAmount + driver.DefenseAmount;
        float stamina = layer.StaminaAmount + disk.StaminaAmount + driver.StaminaAmount;
        float weight = layer.WeightAmount + disk.WeightAmount + driver.WeightAmount;
        float agility = layer.AgilityAmount + disk.AgilityAmount + driver.AgilityAmount;
        float burst = layer.BurstAmount + disk.BurstAmount + driver.BurstAmount;

        attackStats.SetStat(attack);
        defenseStats.SetStat(defense);
        staminaStats.SetStat(stamina);
        weightStats.SetStat(weight);
        agilityStats.SetStat(agility);
        burstStats.SetStat(burst);

        SetTypeIcons(attack, defense, stamina);

        blade.SetActive(true);
    }

    public void Open()
    {
        // Restarts the delay so the product appears 0.3 s after opening.
        productDelay = PRODUCT_DELAY_TIME;
        gameObject.SetActive(true);
        isOpen = true;
    }

    public void Close()
    {
        // Hides the product so it stays hidden until the delay runs out on the next Open.
        productContainer.SetActive(false);
        gameObject.SetActive(false);
        isOpen = false;
    }

    public void Purchase()
    {
        // Purchase starts a rotation tween and a scale tween together, and Update checks only the
        // rotation one before updating both.
        purchaseRotationTween = new BasicTween(0, 720.0f, 0.75f, Ease.ExpoEaseOut);
        product.transform.localEulerAngles = new Vector3(product.transform.localEulerAngles.x, purchaseRotationTween.value, 0.0f);
        purchaseScaleTween = new BasicTween(0.3f, 1, 0.5f, Ease.ExpoEaseOut);
        productContainer.transform.localScale = new Vector3(purchaseScaleTween.value, purchaseScaleTween.value, 1);
    }

    public void Update()
    {
        // Centers the row of type icon, 15 units of padding and name text around x 0, e.g. a 60
        // wide icon at scale 1 and a 300 wide name give width 375, icon at -187.5 and name at
        // -112.5.
        float typeIconWidth = bladeTypeIconRect.sizeDelta.x * bladeTypeIconContainer.transform.localScale.x;
        float bladeNameTextWidth = bladeNameText.GetComponent<RectTransform>().sizeDelta.x;

        float padding = 15.0f;

        float complexWidth = typeIconWidth + padding + bladeNameTextWidth;
        float startingXPos = -(complexWidth) / 2.0f;

        float typeIconXPos = startingXPos;
        float bladeNameTextXPos = typeIconXPos + typeIconWidth + padding;

        bladeTypeIconContainer.transform.localPosition = new Vector3(typeIconXPos, bladeTypeIconContainer.transform.localPosition.y);
        bladeNameText.gameObject.transform.localPosition = new Vector3(bladeNameTextXPos, bladeNameText.gameObject.transform.localPosition.y, 0.0f);

        if (purchaseRotationTween != null)
        {
            float rotation = purchaseRotationTween.Update();
            // The tween sets the whole product's Y angle, while the idle spin below turns each
            // part on its own.
            product.transform.localEulerAngles = new Vector3(product.transform.localEulerAngles.x, rotation, 0.0f);
            float scale = purchaseScaleTween.Update();
            productContainer.transform.localScale = new Vector3(scale, scale, 1);
            glowContainer.transform.localScale = new Vector3(scale, scale, 1);
        }

        if (productDelay > 0)
        {
            productDelay -= Time.deltaTime;
        }
        else
        {
            // Runs every frame once the delay has run out.
            productContainer.SetActive(true);
        }

        // Rotation is scaled by Time.deltaTime, so the spin rate does not depend on frame rate.
        layer.transform.Rotate(0, rotationSpeed * Time.deltaTime * rotationMultiplier, 0);
        disk.transform.Rotate(0, rotationSpeed * Time.deltaTime * rotationMultiplier, 0);
        driver.transform.Rotate(0, rotationSpeed * Time.deltaTime * rotationMultiplier, 0);
    }

    public void OverrideBladeType(Ability.AbilityType type)
    {
        // Shows only the icon for the given type; any other type leaves the icons unchanged.
        switch (type)
        {
            case Ability.AbilityType.ATTACK:
                {
                    attackIcon.SetActive(true);
                    defenseIcon.SetActive(false);
                    staminaIcon.SetActive(false);
                    balanceIcon.SetActive(false);
                    break;
                }
            case Ability.AbilityType.BALANCED:
                {
                    attackIcon.SetActive(false);
                    defenseIcon.SetActive(false);
                    staminaIcon.SetActive(false);
                    balanceIcon.SetActive(true);
                    break;
                }
            case Ability.AbilityType.DEFEND:
                {
                    attackIcon.SetActive(false);
                    defenseIcon.SetActive(true);
                    staminaIcon.SetActive(false);
                    balanceIcon.SetActive(false);
                    break;
                }
            case Ability.AbilityType.STAMINA:
                {
                    attackIcon.SetActive(false);
                    defenseIcon.SetActive(false);
                    staminaIcon.SetActive(true);
                    balanceIcon.SetActive(false);
                    break;
                }
        }
    }

    private void ClearBladeContainer()
    {
        foreach (Transform child in productContainer.transform)
        {
            Destroy(child.gameObject);
        }
    }

    private void SetTypeIcons(float attack, float defense, float stamina)
    {
        // Comparisons are strict, so ties fall to balanced, e.g. attack 5, defense 5, stamina 3
        // shows the balance icon.
        if (attack > defense && attack > stamina)
        {
            attackIcon.SetActive(true);
            defenseIcon.SetActive(false);
            staminaIcon.SetActive(false);
            balanceIcon.SetActive(false);
        }
        else if (defense > attack && defense > stamina)
        {
            attackIcon.SetActive(false);
            defenseIcon.SetActive(true);
            staminaIcon.SetActive(false);
            balanceIcon.SetActive(false);
        }
        else if (stamina > attack && stamina > defense)
        {
            attackIcon.SetActive(false);
            defenseIcon.SetActive(false);
            staminaIcon.SetActive(true);
            balanceIcon.SetActive(false);
        }
        else
        {
            attackIcon.SetActive(false);
            defenseIcon.SetActive(false);
            staminaIcon.SetActive(false);
            balanceIcon.SetActive(true);
        }
    }
}

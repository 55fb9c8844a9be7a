/*
 * Presents an unlocked blade part. Init fetches the part object for the id's type, applies its
 * variant, and reparents and scales it under PartHolder. It then fills in the headline and color
 * swatch, records the variant in the save database and saves. Update keeps spinning the part once
 * one is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeymasterPartUnlockPanel : MonoBehaviour
{
    public RectTransform HeadlineLayout;
    public Text HeadlineText;
    public Text SubheadlineText;
    public RectTransform PartHolder;
    public Image ColorVariantImage;
    
    BladePart bladePart;
    
    private float rotationSpeed = 15.0f;
    private float rotationMultiplier = 1.0f;
    
    public void Init( BladePartId bladePartId )
    {
        // A part type outside these three cases leaves bladePart unchanged, which is null on first
        // use, so the SetVariant call below would then throw.
        switch ( bladePartId.PartType )
        {
            case BladeManager.BladePartType.TOP:
                bladePart = BladeManager.Instance.GetBladeTopObj( bladePartId ).GetComponent<BladePart>();
                break;
            case BladeManager.BladePartType.MIDDLE:
                bladePart = BladeManager.Instance.GetBladeMiddleObj( bladePartId ).GetComponent<BladeDisk>();
                break;
            case BladeManager.BladePartType.BOTTOM:
                bladePart = BladeManager.Instance.GetBladeBottomObj( bladePartId ).GetComponent<BladeDriver>();
                break;
        }
        
        bladePart.SetVariant( bladePartId.VariantId );
        
        Vector3 itemOffsetPos = Vector3.zero;
        
        Utility.SetLayer( bladePart.gameObject.transform, PartHolder.gameObject.layer);
        bladePart.transform.SetParent( PartHolder );
        bladePart.transform.localScale = Vector3.one;
        bladePart.transform.localPosition = itemOffsetPos;

        // Drivers sit 75 units lower than tops and disks, and every part sits 200 units back
        // inside a PartHolder scaled to 950.
        float yOffset = 0.0f;
        float zOffset = -200.0f;

        if (bladePart is BladeDriver)
        {
            yOffset = -75.0f;
        }
        
        PartHolder.transform.localPosition = new Vector3(0f,yOffset,zOffset);
        PartHolder.transform.localScale = new Vector3( 950f, 950f, 950f );
        // The starting yaw is 180 minus GeoRotation, so a GeoRotation of 30 gives 150 degrees.
        bladePart.transform.localEulerAngles = new Vector3( 0.0f, 180.0f - bladePart.GeoRotation, 0.0f );
        
        rotationMultiplier = 1.0f;
        if ( bladePart is BladeLayer )                        
        {
            // Counter-spinning layers get -1, so Update turns them at -15 degrees per second
            // instead of 15.
            rotationMultiplier = ( ( BladeLayer ) bladePart ).CounterSpin ? -1.0f : 1.0f;
        }

        HeadlineText.text = bladePart.PartName.ToUpper();
        
        string variantHint = Translator.Instance.Token( "store_product_color_variant" );
        SubheadlineText.text = variantHint;
        Color color = bladePart.GetSwatchColor( bladePart.GetCurrentVariant() );
        // Alpha is forced to 1 so the swatch shows fully opaque, whatever alpha the variant color
        // carries.
        color.a = 1.0f;
        ColorVariantImage.color = color;
        
        
        PlayerSaveDataManager.Instance.GetBladeDatabase().AddVariant( bladePartId );
        PlayerSaveDataManager.Instance.SavePlayerData( false );
    }
    
    public void Open()
    {
        gameObject.SetActive( true );
    }
    
    public void Close()
    {
        gameObject.SetActive( false );
    }

    private void Update()
    {
        if ( bladePart != null)
        {
            bladePart.transform.Rotate( 0.0f, rotationSpeed * Time.deltaTime * rotationMultiplier, 0.0f );
        }
    }
}

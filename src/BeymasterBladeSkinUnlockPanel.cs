/*
 * Shows a spinning 3D preview of a newly unlocked blade and records it as owned. Init reads the
 * first id in the list, fetches the top, middle and bottom part objects for that configuration
 * from BladeManager, moves them under BladeHolder and fills in the texts. It then adds the blade
 * to the player's save data and saves. Update turns BladeHolder every frame, reversing direction
 * when the top part counter-spins, so Init must run first for the multiplier to match the blade.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BeymasterBladeSkinUnlockPanel : MonoBehaviour 
{
	public Text HeadlineText;
	public Text SubheadlineText;
	public RectTransform BladeHolder;

	private BladeLayer bladeLayer;
    private BladeDisk bladeDisk;
    private BladeDriver bladeDriver;
    
    private float rotationSpeed = 15.0f;
    private float rotationMultiplier = 1f;

	/// <summary>
	/// Only unlockIdList[0] is read, and an empty list throws. The same id picks the configuration
	/// here and becomes the saved description's Id below.
	/// </summary>
	public void Init(List<int> unlockIdList, bool usePartDesciptionForSubHeadline = false)
	{
		// Using only the first item in our list of unlocked skins
		BladeConfiguration newWinningBlade = BladeManager.Instance.GetBladeConfiguration(unlockIdList[0]);

		// Getting the layer
        bladeLayer = BladeManager.Instance.GetBladeTopObj(newWinningBlade.GetTopPartId()).GetComponent<BladeLayer>();
        bladeLayer.SetVariant(newWinningBlade.GetTopPartId().VariantId);

        // Getting the disk
        bladeDisk = BladeManager.Instance.GetBladeMiddleObj(newWinningBlade.GetMiddlePartId()).GetComponent<BladeDisk>();
        bladeDisk.SetVariant(newWinningBlade.GetMiddlePartId().VariantId);

        // Getting the driver
        bladeDriver = BladeManager.Instance.GetBladeBottomObj(newWinningBlade.GetBottomPartId()).GetComponent<BladeDriver>();
        bladeDriver.SetVariant(newWinningBlade.GetBottomPartId().VariantId);

        Vector3 vector3Layer = Vector3.zero;
        Vector3 vector3Disk = Vector3.zero;
        Vector3 vector3Driver = Vector3.zero;
        // The three zero vectors are filled by ref and applied as local positions only after each
        // part is reparented.
        ModelComponent.GetPositions(bladeLayer.transform, bladeDisk.transform, bladeDriver.transform, ref vector3Layer, ref vector3Disk, ref vector3Driver);

		// Each part takes the holder's layer, and its scale is reset to one after SetParent
		// because the default SetParent keeps the world scale.
		Utility.SetLayer(bladeLayer.gameObject.transform, BladeHolder.gameObject.layer);        
		bladeLayer.transform.SetParent(BladeHolder);
        bladeLayer.transform.localScale = Vector3.one;
        bladeLayer.transform.localPosition = vector3Layer;

        Utility.SetLayer(bladeDisk.gameObject.transform, BladeHolder.gameObject.layer);
        bladeDisk.transform.SetParent(BladeHolder.transform);
        bladeDisk.transform.localScale = Vector3.one;
        bladeDisk.transform.localPosition = vector3Disk;

        Utility.SetLayer(bladeDriver.gameObject.transform, BladeHolder.gameObject.layer);
        bladeDriver.transform.SetParent(BladeHolder.transform);
        bladeDriver.transform.localScale = Vector3.one;
        bladeDriver.transform.localPosition = vector3Driver;

		// The parts sit at unit local scale, so the preview's on-screen size comes entirely from
		// this 800 scale on the holder.
		BladeHolder.transform.localPosition = new Vector3(0f, 0f, -100f);
		BladeHolder.transform.localScale = new Vector3(800f, 800f, 800f);

		// Each part faces 180 minus its own GeoRotation around y, so a GeoRotation of 30 gives 150
		// degrees.
		bladeLayer.transform.localEulerAngles = new Vector3(0.0f, (180.0f - bladeLayer.GeoRotation), 0.0f);
        bladeDisk.transform.localEulerAngles = new Vector3(0.0f, (180.0f - bladeDisk.GeoRotation), 0.0f);
        bladeDriver.transform.localEulerAngles = new Vector3(0.0f, (180.0f - bladeDriver.GeoRotation), 0.0f);
        // A value of -1 reverses the spin direction used in Update.
        rotationMultiplier = (bladeLayer.CounterSpin == true) ? -1 : 1;
        

		// Setting the text area
		HeadlineText.text = bladeLayer.PartName.ToUpper();
		string subHeadline = Translator.Instance.Token("beymaster_unlock_digital_selrotor");

		// When the flag is set, the translated text is replaced by the disk and driver names,
		// joined as "DISK | DRIVER" in upper case.
		if(usePartDesciptionForSubHeadline)
		{
			subHeadline = (bladeDisk.PartName + " | " + bladeDriver.PartName).ToUpper();
		}

		Debug.Log(subHeadline);
		SubheadlineText.text = subHeadline;



		// Save our blade unlock
		BladeDescription description = new BladeDescription(bladeLayer.GetBladePartId(),
                            bladeDisk.GetBladePartId(),
                            bladeDriver.GetBladePartId(),
                            1, 1, 1);
		description.Id = unlockIdList[0];

		PlayerSaveDataManager.Instance.AddBlade(description);
		PlayerSaveDataManager.Instance.SavePlayerData();

	}

	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	void Update()
	{
		if(BladeHolder != null)
		{
			// At 15 degrees per second and 60 frames per second, the holder turns 0.25 degrees
			// each frame, with the sign taken from rotationMultiplier.
			BladeHolder.transform.Rotate(0.0f, rotationSpeed * Time.deltaTime * rotationMultiplier, 0f);
		}
	}
}

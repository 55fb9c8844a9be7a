/*
 * Shows or hides the RipFire icons, line and explosions for the current disk and driver pair. When
 * either part has RipFire, the flame and explosion sprite sheets are tinted with the driver's
 * RipfireColor. Fuse delays are set to 0 for a RipFire pair and to 0.3 otherwise.
 */
using UnityEngine;

public class BladeRoomRipFireController : MonoBehaviour
{
	public GameObject iconDisk;

	public GameObject iconDriver;

	public GameObject line;

	public SpriteSheet flameAnimationDisk;

	public SpriteSheet flameAnimationDriver;

	public GameObject diskExplosion;

	public GameObject driverExplosion;

	public SpriteSheet explosionAnimationDisk;

	public SpriteSheet explosionAnimationDriver;

	public Fuse driverExplosionFuse;

	public Fuse diskExplosionFuse;

	private BladeDriver currDriver;

	private BladeDisk currDisk;

	public void UpdateParts(BladeDisk disk, BladeDriver driver)
	{
		// Same driver and same disk return early.
		if (currDriver != null && currDriver == driver && currDisk == disk)
		{
			return;
		}
		currDriver = driver;
		currDisk = disk;
		// Both disk and driver are dereferenced, so neither may be null. The tint always comes
		// from the driver, even when only the disk has RipFire.
		bool ripFire = disk.RipFire;
		bool ripFire2 = driver.RipFire;
		// The explosions are switched off first, so in the RipFire case they are turned back on
		// and otherwise stay off.
		diskExplosion.SetActive(false);
		driverExplosion.SetActive(false);
		if (ripFire || ripFire2)
		{
			flameAnimationDisk.color = driver.RipfireColor;
			flameAnimationDriver.color = driver.RipfireColor;
			explosionAnimationDisk.color = driver.RipfireColor;
			explosionAnimationDriver.color = driver.RipfireColor;
			iconDisk.SetActive(true);
			iconDriver.SetActive(true);
			line.SetActive(true);
			diskExplosion.SetActive(true);
			driverExplosion.SetActive(true);
			driverExplosionFuse.delay = 0f;
			diskExplosionFuse.delay = 0f;
		}
		else
		{
			iconDisk.SetActive(false);
			iconDriver.SetActive(false);
			line.SetActive(false);
			driverExplosionFuse.delay = 0.3f;
			diskExplosionFuse.delay = 0.3f;
		}
	}

	public void Open()
	{
		base.gameObject.SetActive(true);
	}

	public void Close()
	{
		base.gameObject.SetActive(false);
	}
}

/*
 * Tints three sprite-sheet animations, one more sheet and three glow images with a single color,
 * and shows or hides its own game object. While open, a color change also restarts both spawn
 * animations and activates the loop containers. While closed, only the colors are set, so they are
 * already in place when Open is next called.
 */
using UnityEngine;
using UnityEngine.UI;

/*
	Manager for rip fire visual effects in Skystone room
*/
public class BladeRoomRipFireFX : MonoBehaviour 
{
	public SpriteSheet DriverLoop;
	public SpriteSheet DiskLoop;
	public SpriteSheet DriverSpawn;
	public SpriteSheet DiskSpawn;

	public Image DriverGlow;
	public Image DiskGlow;
	public Image LayerGlow;

	public GameObject DriverLoopContainer;
	public GameObject DiskLoopContainer;
	/// <summary>
	/// Set only by Open and Close; it decides whether UpdateColors takes the restarting path.
	/// </summary>
	private bool isOpen;

	public void UpdateColors(Color color)
	{
		if (isOpen)
		{
			SwitchColor(color);
		}
		else
		{
			DriverLoop.color = color;
			DiskLoop.color = color;
			DriverGlow.color = color;
			DiskGlow.color = color;
			DriverSpawn.color = color;
			DiskSpawn.color = color;
			LayerGlow.color = color;
		}
	}

	public void Open()
	{
		gameObject.SetActive(true);
		isOpen = true;
	}

	public void Close()
	{
		gameObject.SetActive(false);
		isOpen = false;
	}

	/*
		Swtich the color of the visual effects. Temporarily disables objects to force animations to play from beginning
	*/
	private void SwitchColor(Color color)
	{
		DriverSpawn.gameObject.SetActive(false);
		DiskSpawn.gameObject.SetActive(false);

		DriverLoop.color = color;
		DiskLoop.color = color;
		DriverGlow.color = color;
		DiskGlow.color = color;
		DriverSpawn.color = color;
		DiskSpawn.color = color;
		LayerGlow.color = color;

		// The loop containers are switched on only here, so they stay as they are until the first
		// color change made while open.
		DriverLoopContainer.SetActive(true);
		DiskLoopContainer.SetActive(true);

		DriverSpawn.gameObject.SetActive(true);
		DiskSpawn.gameObject.SetActive(true);
	}
}

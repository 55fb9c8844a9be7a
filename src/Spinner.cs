using UnityEngine;

/// <summary>
/// All this does is spin the ticks on the spin meter
/// </summary>
public class Spinner : MonoBehaviour
{
    public float RotationsPerSecond = 1.0f;

    /// <summary>
    /// This hides the inherited transform member, so it is only set once Start has run.
    /// </summary>
    private RectTransform transform;
    private float currentRotation;
    
    private void Start()
    {
        transform = GetComponent<RectTransform>();
    }

	private void Update()
    {
        SelroTor blade = BladeManager.Instance.GetLocalBlade();
        if(blade != null)
        {
            // Scale our rotational velocity based on our HP so that the speed matches the damage we receive.
            float hpPercent = blade.Attributes.GetHitPoints();

            // GetHitPoints is taken as a fraction: at 0.5 with 1 rotation per second the meter
            // turns 180 degrees per second.
            float rotationAngle = RotationsPerSecond * Time.deltaTime * 360f * hpPercent;
            // The angle wraps at 360 so it stays small over a long battle.
            currentRotation = (currentRotation + rotationAngle) % 360;

            transform.localRotation = Quaternion.Euler(new Vector3(0, 0, currentRotation));
        }
    }
}

/*
 * Smooths a blade model and a follow camera toward targets set from outside. SetTarget stores a
 * position, a velocity and a bank angle. Each frame Update eases the blade's position and heading
 * toward them, eases the camera toward the _cameraPosition and _cameraFocus transforms, spins
 * _rotator, and tilts _bladeContainer by twice the smoothed bank. LoadSelrotor takes the top,
 * middle and bottom part objects for a configuration, parents them under _rotator, and stacks them
 * so that each part's bottom rests on the top of the part below.
 */
using UnityEngine;

public class RollerContainer : MonoBehaviour
{
	[SerializeField]
	private Transform _blade;
	[SerializeField]
	private Transform _camera;
	[SerializeField]
	private Transform _cameraPosition;
	[SerializeField]
	private Transform _cameraFocus;
    [SerializeField]
    private Transform _bladeContainer;
    [SerializeField]
    private Transform _rotator;
	[SerializeField]
	private Transform _orbCollectContainer;

	[SerializeField]
	private float _smoothTime = 0.15f;
	[SerializeField]
	private float _bladeSmoothTime = 0.05f;
	[SerializeField]
	private float _bankSmoothTime = 0.1f;

	private Vector3 _currentPosition = Vector3.zero;
	private Vector3 _currentPositionVelocity;

	private Vector3 _currentFocus = Vector3.zero;
	private Vector3 _currentFocusVelocity;

	private Vector3 _currentBladePosition = Vector3.zero;
	private Vector3 _currentBladeVelocity;

	private Vector3 _currentRotation = Vector3.zero;
	private Vector3 _currentRotationVelocity;

	private Vector3 _targetPosition = Vector3.zero;
	private Vector3 _targetVelocity = Vector3.zero;

	private float _targetBank = 0;
	private float _currentBank = 0;
	private float _bankVelocity;

	private void Update()
	{
		_currentBladePosition = Vector3.SmoothDamp(_currentBladePosition, _targetPosition, ref _currentBladeVelocity, _bladeSmoothTime);
		// Position and rotation share _bladeSmoothTime, so heading and position lag by similar
		// amounts.
		_blade.position = _currentBladePosition;
		Vector3 targetRotation;
		// A near-zero velocity gives LookRotation no usable direction, so the heading falls back
		// to forward.
		if (_targetVelocity.magnitude < 0.0001f)
		{
			targetRotation = Vector3.forward;
		}
		else
		{
			// The blade faces opposite its velocity.
			targetRotation = -_targetVelocity;
		}
		_currentRotation = Vector3.SmoothDamp(_currentRotation, targetRotation, ref _currentRotationVelocity, _bladeSmoothTime);
		_blade.rotation = Quaternion.LookRotation(_currentRotation, Vector3.up);

		_currentPosition = Vector3.SmoothDamp(_currentPosition, _cameraPosition.position, ref _currentPositionVelocity, _smoothTime);
		_currentFocus = Vector3.SmoothDamp(_currentFocus, _cameraFocus.position, ref _currentFocusVelocity, _smoothTime);
		_camera.position = _currentPosition;
		// The camera looks from its smoothed position toward its smoothed focus. Both use
		// _smoothTime, which is slower than the blade's.
		_camera.rotation = Quaternion.LookRotation(_currentFocus - _currentPosition, Vector3.up);

		_currentBank =
			Mathf.SmoothDamp(
				_currentBank,
				_targetBank,
				ref _bankVelocity,
				_bankSmoothTime);

        // Spins the parts at 1400 degrees per second about local y, independent of the path.
        _rotator.localEulerAngles = new Vector3(0, _rotator.localEulerAngles.y + Time.deltaTime * 1400, 0);
        
        // The bank is doubled, so a 10 degree turn tilts the blade by 20 degrees about z.
        _bladeContainer.transform.localEulerAngles = new Vector3(0, 0, _currentBank * 2);
	}

    public void LoadSelrotor(SelroTor configuration)
    {
        BladeLayer layer = null;
        BladeDisk disk = null;
        BladeDriver driver = null;

        // The parts take this object's layer so that they render with it.
        int layerMask = gameObject.layer;

        BladePartId id = configuration.Top.GetBladePartId();
        id.VariantId = configuration.Top.CurrentVariant;
        layer = BladeManager.Instance.GetBladeTopObj(id).GetComponent<BladeLayer>();
        Utility.SetLayer(layer.transform, layerMask);
        // SetParent with false keeps each part's local transform values, which places them
        // relative to _rotator.
        layer.transform.SetParent(_rotator, false);
        layer.gameObject.SetActive(true);

        id = configuration.Middle.GetBladePartId();
        id.VariantId = configuration.Middle.CurrentVariant;
        disk = BladeManager.Instance.GetBladeMiddleObj(id).GetComponent<BladeDisk>();
        Utility.SetLayer(disk.transform, layerMask);
        disk.transform.SetParent(_rotator, false);
        disk.gameObject.SetActive(true);

        id = configuration.Bottom.GetBladePartId();
        id.VariantId = configuration.Bottom.CurrentVariant;
        driver = BladeManager.Instance.GetBladeBottomObj(id).GetComponent<BladeDriver>();

        Utility.SetLayer(driver.transform, layerMask);
        driver.transform.SetParent(_rotator, false);
        driver.gameObject.SetActive(true);

        // Bounds are scaled by each part's local y scale, so the stacking uses the parts' real
        // heights.
        float driverBottom = driver.BottomBound * driver.transform.localScale.y;
        float driverTop = driver.TopBound * driver.transform.localScale.y;
        float diskBottom = disk.BottomBound * disk.transform.localScale.y;
        float diskTop = disk.TopBound * disk.transform.localScale.y;
        float layerBottom = layer.BottomBound * layer.transform.localScale.y;

        // plusCounter is the height reached so far. Example: driver bounds -0.1 to 0.2 give
        // driverOffset 0.1 and a height of 0.3. Disk bounds -0.05 to 0.05 give diskOffset 0.35 and
        // a height of 0.4. A layer bottom of -0.02 gives layerOffset 0.42.
        float plusCounter = 0;
        float driverOffset = plusCounter - driverBottom;

        plusCounter += driverTop - driverBottom;
        float diskOffset = plusCounter - diskBottom;

        plusCounter += diskTop - diskBottom;
        float layerOffset = plusCounter - layerBottom;

        layer.transform.localPosition = new Vector3(0, layerOffset, 0);
        disk.transform.localPosition = new Vector3(0, diskOffset, 0);
        driver.transform.localPosition = new Vector3(0, driverOffset, 0);

        Utility.SetLayer(_rotator, _rotator.gameObject.layer);
    }

	public void SetTarget(Vector3 targetPosition, Vector3 targetVelocity, float targetBank)
	{
		// Only stored here; Update reads these values on the next frame.
		_targetPosition = targetPosition;
		_targetVelocity = targetVelocity;
		_targetBank = targetBank;
	}

	public void ShowCollection(Transform collectionEffect)
	{
		// Parented with false, so the effect keeps its local transform values relative to the
		// container.
		collectionEffect.SetParent(_orbCollectContainer, false);
	}
}

/*
 * After the space key pushes the body once along its own axes, every physics step with negative z
 * velocity spawns a named marker copy that stores the velocity at that moment.
 */
using UnityEngine;

public class RollMarker : MonoBehaviour
{
    public Vector3 _velocity;
}

[RequireComponent(typeof(Rigidbody))]
public class RollTest : MonoBehaviour
{
    Rigidbody _rigidBody;
    bool _started = false;
    int _index = 0;
    public RollMarker _marker;

    public Vector3 _initialVelocity;

	void Start ()
    {
        _rigidBody = GetComponent<Rigidbody>();
	}

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            _rigidBody.AddRelativeForce(_initialVelocity);
            _started = true;
        }
    }

	void FixedUpdate ()
    {
        if (_started)
        {
            if (_rigidBody.velocity.z < 0)
            {
                RollMarker marker = Instantiate(_marker);
                marker._velocity = _rigidBody.velocity;
                // Puts the marker half the object's local y scale below the body centre, e.g.
                // scale 2 puts it 1 unit lower.
                marker.transform.position = _rigidBody.position - new Vector3(0, transform.localScale.y * 0.5f, 0);
                marker.gameObject.name = "M" + _index.ToString("000");
                _index++;
            }
        }	    
	}
}

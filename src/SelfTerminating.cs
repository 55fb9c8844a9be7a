/*
 * Watches the child particle systems and animators found at Start, and destroys the game object
 * once none of them is still running. Stop halts those children early and hides the meshes, so the
 * object disappears at once and Update can remove it once the particles die out.
 */
using UnityEngine;

// Designed for animations, but likely capable of being used in other scenarios
public class SelfTerminating : MonoBehaviour {

    bool _initialized = false;
    bool _destroyed = false;

    ParticleSystem[] _particleSystems;
    MeshRenderer[] _meshRenderers;
    Animator[] _animators;

    void Start () {
        _particleSystems = GetComponentsInChildren<ParticleSystem>();
        _meshRenderers = GetComponentsInChildren<MeshRenderer>();
        _animators = GetComponentsInChildren<Animator>();
        _initialized = true;
    }

    public void Stop()
    {
        // Before Start has cached the children, or when there are no particle systems (Update then
        // never destroys), the object is destroyed immediately. _destroyed keeps Destroy from
        // being called twice.
        if (!_initialized || _particleSystems.Length == 0)
        {
            if (!_destroyed)
            {
                _destroyed = true;
                Destroy(gameObject);
            }
            return;
        }
        // Once destruction is pending, no child is stopped again.
        if (_destroyed)
        {
            return;
        }
        for (int i = 0; i < _particleSystems.Length; i++)
        {
            if (_particleSystems[i] != null)
            {
                _particleSystems[i].Stop();
            }
        }
        for (int i = 0; i < _animators.Length; i++)
        {
            if (_animators[i] != null)
            {
                _animators[i].StopPlayback();
            }
        }
        for (int i = 0; i < _meshRenderers.Length; i++)
        {
            if (_meshRenderers[i] != null)
            {
                // Hiding the meshes makes the object vanish right away, even while stopped
                // particles may still linger.
                _meshRenderers[i].enabled = false;
            }
        }
    }
	
	void Update()
    {
        // Any particle systems defined?
	    if (_particleSystems.Length == 0)
        {
            // Do nothing if not since we can't check what stopped!
            return;
        }

        // Check all the systems
	    for (int i = 0; i < _particleSystems.Length; i++)
	    {
	        if (_particleSystems[i] != null)
	        {
                // A system still emitting or holding live particles postpones destruction to a
                // later frame.
                if (_particleSystems[i].IsAlive())
                {
                    return;
                }
	        }
	    }

        // Check all the animations
        for (int i = 0; i < _animators.Length; i++)
        {
            Animator animator = _animators[i];

            // No animations that aren't inactive / playing
            if (animator != null && (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f || animator.IsInTransition(0)))
            {
                return;
            }
        }

        // All clear?  Destroy!
	    _destroyed = true;
        // Destroy takes effect at the end of the frame. The flag makes any later Stop call return
        // without touching the children.
        Destroy(gameObject);
    }
}

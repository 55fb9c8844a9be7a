using UnityEngine;

public class Impact : MonoBehaviour 
{
	public AudioCue ImpactSound;
	private float mTime;
	
	// Use this for initialization
	void Start () 
	{
		mTime = 0.0f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		mTime += Time.deltaTime;
	}
	
	void OnCollisionEnter()
	{
		// Collisions during the first half second after Start stay silent, which skips contact
		// sounds from spawning.
		if ( ImpactSound != null && mTime > 0.5f )
		{
			AudioManager.Instance.PlayCue( ImpactSound, 0, gameObject, true );
		}
	}
}

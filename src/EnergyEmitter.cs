/*
 * Spawns sprite particles from this UI rect's horizontal centre line and pushes them left, right
 * or both ways. Start adds one UIEmitter component per enabled side, gives it this class's init
 * and update callbacks, then pre-warms it. Both sides share the same fade.
 */
using UnityEngine;

public class EnergyEmitter : MonoBehaviour
{
	public Texture particleSprite;
	public int particlesPerSecond = 10;
	public float particleLifetime = 1.75f;
	public float particleAcceleration = 200;

	public float particleMinSize = 10;
	public float particleMaxSize = 25;

	public bool EnableLeft = true;
	public bool EnableRight = true;

	/// <summary>
	/// Cached in Start before any emitter is added, because InitializeParticle reads its height for
	/// the vertical spread.
	/// </summary>
	private RectTransform rectTransform;
	private UIEmitter leftEmitter;
	private UIEmitter rightEmitter;

	private void Start()
	{
		rectTransform = GetComponent<RectTransform>();

		if(EnableLeft)
		{
			leftEmitter = gameObject.AddComponent<UIEmitter>();
			leftEmitter.initializeParticle = InitializeLeftParticle;
			leftEmitter.updateParticle = UpdateParticle;
			// The rate is copied once here, so changing particlesPerSecond after Start does not
			// reach the emitters.
			leftEmitter.particlesPerSecond = particlesPerSecond;
		}

		if(EnableRight)
		{
			rightEmitter = gameObject.AddComponent<UIEmitter>();
			rightEmitter.initializeParticle = InitializeRightParticle;
			rightEmitter.updateParticle = UpdateParticle;
			rightEmitter.particlesPerSecond = particlesPerSecond;
		}
		WarmUp();
	}

	void OnAwake()
	{
		WarmUp();
	}

	void WarmUp()
	{
		if(leftEmitter != null)
		{
			// Each side is null-checked because either may be disabled. Each is pre-warmed with
			// the particle lifetime and the fixed 1/15f value.
			leftEmitter.PreWarm(particleLifetime, 1/15f);
		}

		if(rightEmitter != null)
		{
			rightEmitter.PreWarm(particleLifetime, 1/15f);
		}
	}

	void UpdateParticle(UIParticle particle, float ratio)
	{
		float alpha;

		// Alpha ramps up linearly until ratio reaches startTime. It then stays 1 until ratio 0.75
		// and falls to 0 at ratio 1. For example, ratio 0.875 gives 1 - 0.125/0.25 = 0.5.
		if(ratio < particle.startTime)
		{
			alpha = ratio/particle.startTime;
		}
		else
		{
			alpha = (1 - Mathf.Clamp01((ratio - 0.75f)/0.25f));
		}

		particle.rawImage.color = new Color(1, 1, 1, alpha);
	}

	void InitializeParticle(UIParticle particle)
	{
		float normalizedSize = UnityEngine.Random.value;
		float yPosition = normalizedSize * rectTransform.sizeDelta.y/2;

		float randomPosOrNeg = UnityEngine.Random.value;
		if(randomPosOrNeg > 0.5f)
		{
			yPosition *= -1;
		}

		particle.lifetime = particleLifetime;
		particle.rawImage.texture = particleSprite;
		// Size uses 1 - normalizedSize, so particles near the centre are biggest. With the
		// defaults, normalizedSize 0 gives y 0 and size 25, while normalizedSize 1 reaches the top
		// or bottom edge at size 10.
		particle.rectTransform.sizeDelta = Vector2.Lerp(new Vector2(particleMinSize, particleMinSize), new Vector2(particleMaxSize, particleMaxSize), 1 - normalizedSize);
		particle.rectTransform.anchoredPosition = new Vector2(0, yPosition);
	}

	void InitializeLeftParticle(UIParticle particle)
	{
		InitializeParticle(particle);
		// The push is picked between -particleAcceleration and -300. The right side mirrors this
		// with positive values.
		particle.acceleration = Vector2.Lerp(new Vector2(-particleAcceleration, 0), new Vector2(-300, 0), UnityEngine.Random.value);
	}

	void InitializeRightParticle(UIParticle particle)
	{
		InitializeParticle(particle);
		particle.acceleration = Vector2.Lerp(new Vector2(particleAcceleration, 0), new Vector2(300, 0), UnityEngine.Random.value);
	}
}

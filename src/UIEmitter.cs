/*
 * Spawns and animates pooled UI particles under this object. Update feeds frame time into
 * UpdateParticles, which emits particles at a steady rate, steps each live one and queues finished
 * ones for reuse. Callers shape particles through two delegates: one runs on spawn, the other on
 * every step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;


public class UIEmitter : MonoBehaviour
{
  public float particlesPerSecond;

  public Action<UIParticle> initializeParticle;
  public Action<UIParticle, float> updateParticle;


  Queue<UIParticle> recyclingBin = new Queue<UIParticle>();
  List<UIParticle> activeParticles = new List<UIParticle>();

  float timer;


  /// <summary>
  /// Takes a queued particle if there is one, otherwise builds a new GameObject with a
  /// RectTransform and a RawImage. Either way every visual field is reset before the spawn
  /// callback, so nothing carries over from a particle's previous use.
  /// </summary>
  UIParticle GetParticle()
  {
    UIParticle particle;

    if (recyclingBin.Count > 0)
    {
      particle = recyclingBin.Dequeue();
    }
    else
    {
      GameObject go = new GameObject("Particle");
      go.transform.SetParent(transform, false);
      particle = go.AddComponent<UIParticle>();
      go.AddComponent<RectTransform>();
      go.AddComponent<RawImage>();
      particle.Initialize();
    }

    particle.Reset();
    particle.speed = new Vector2(0f, 0f);
    particle.acceleration = new Vector2(0f, 0f);
    particle.rectTransform.anchoredPosition = new Vector2(0f, 0f);
    particle.rectTransform.sizeDelta = new Vector2(0f, 0f);
    particle.rectTransform.localEulerAngles = new Vector3(0f, 0f, 0f);
    particle.rectTransform.localScale = new Vector3(1f, 1f, 1f);
    particle.rawImage.color = new Color(1f, 1f, 1f);
    particle.rawImage.texture = null;

    if (initializeParticle != null) initializeParticle(particle);

    return particle;
  }


  public void PreWarm(float time, float increment)
  {
    // Simulates ahead in fixed steps so the emitter starts already populated; for example, time 2
    // with increment 0.5 runs four updates.
    for (float timber = 0f; timber < time; timber += increment)
    {
      UpdateParticles(increment);
    }
  }


  void UpdateParticles(float deltaTime)
  {
    timer += deltaTime;

    float interval = 1f / particlesPerSecond;
    // Leftover time carries over. At 30 per second, a 0.05 step from zero spawns one particle and
    // leaves about 0.0167 for the next call.
    int newParticleCount = Mathf.FloorToInt( timer / interval );
    timer %= interval;

    for (int i=0; i<newParticleCount; i++)
    {
      activeParticles.Add(GetParticle());
    }

    for (int i=0; i<activeParticles.Count; i++)
    {
      UIParticle particle = activeParticles[i];
      // A false return retires the particle; the i-- keeps the index on the element that slid into
      // its slot.
      if (particle.UpdateParticle(deltaTime) == false)
      {
        activeParticles.RemoveAt(i);
        recyclingBin.Enqueue(particle);
        i--;
      }

      if (updateParticle != null) updateParticle(particle, particle.GetRatio());
    }
  }


	// Update is called once per frame
	void Update () 
  {
    UpdateParticles(Time.deltaTime);
	}
}

using UnityEngine;

/// <summary>
/// The spark burst under a ripfire driver, tinted with the driver's ripfire colour.
/// </summary>
public class Ripfire : MonoBehaviour
{
    private Color mColor = Color.white;

    public Color GetColor()
    {
        return mColor;
    }

    public void SetColor(Color color)
    {
        mColor = color;

        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].startColor = color;
        }
    }
}

/*
 * Post-processing step that, after the camera renders, copies Threshold, Distance and Intensity
 * into the vertical bloom material and draws the frame through it.
 */
using UnityEngine;

public class Bloom2 : MonoBehaviour {

    public Material BloomVerticalEffectMat;

    public float Threshold = 0.5f;

    public float Distance = 1.0f;

    public float Intensity = 1.0f;

    // Use this for initialization
    void Start () {
        
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // These values are pushed on every frame, so inspector edits take effect on the next
        // rendered frame.
        BloomVerticalEffectMat.SetFloat("_Distance", Distance);
        BloomVerticalEffectMat.SetFloat("_Intensity", Intensity);
        BloomVerticalEffectMat.SetFloat("_Threshold", Threshold);

        BloomVerticalEffectMat.SetTexture("_MainTex", source);

        Graphics.Blit(source, destination, BloomVerticalEffectMat);
    }
}

/*
 * Post-processing step that, once the camera has rendered, feeds Threshold, Distance and Intensity
 * to the horizontal bloom material and draws the frame through it.
 */
using UnityEngine;

public class BloomEffect : MonoBehaviour {

    public Material BloomHorizontalEffectMat;

    public float Threshold = 0.5f;

    public float Distance = 1.0f;

    public float Intensity = 1.0f;

    // Use this for initialization
    void Start () {
        
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        BloomHorizontalEffectMat.SetFloat("_Distance", Distance);
        BloomHorizontalEffectMat.SetFloat("_Intensity", Intensity);
        BloomHorizontalEffectMat.SetFloat("_Threshold", Threshold);

        // The source frame is bound as _MainTex before Blit draws it into destination with this
        // material.
        BloomHorizontalEffectMat.SetTexture("_MainTex", source);

        Graphics.Blit(source, destination, BloomHorizontalEffectMat);
    }
}

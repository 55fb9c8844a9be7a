/*
 * Recolors an environment from one base color and animates its hex grid. SetColor derives a
 * saturated glow color and a darker environment color, applies them to the environment, particle
 * and glow materials, then starts a falloff tween. Update feeds that tween into the hex grid's
 * "_Falloff" value each frame until it completes.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class BeyLockerEnvironmentController : MonoBehaviour {
    public ParticleSystem Glow1;
    public ParticleSystem Glow2;
    public MeshRenderer EnvironmentMesh;
    public MeshRenderer[] GlowMeshes;
    public MeshRenderer HexGridMesh;

    private BasicTween hexFalloffTween;

    private Color glowColor;
    private Color environmentColor;

    private bool isContest;

    public void Init() {
        
    }

    public void Update() {
        if (this.hexFalloffTween != null) {
            // The value is written before the tween advances, so each frame shows the previous
            // step; on completion the exact end value (5) is written and the tween cleared.
            this.HexGridMesh.material.SetFloat("_Falloff", this.hexFalloffTween.value);
            this.hexFalloffTween.Update();

            if (this.hexFalloffTween.IsComplete) {
                this.HexGridMesh.material.SetFloat("_Falloff", this.hexFalloffTween.to);
                this.hexFalloffTween = null;
            }
        }
    }

    public void SetColor(Color color, Color contestColor) {
        
        this.glowColor = GetOffsetColor(color, 0.5d, true);
        this.environmentColor = GetOffsetColor(color, 0.3d);

        // Black means no contest override; any other color replaces the glow color, and its
        // 0.3-luminosity version replaces the environment color.
        if (contestColor != Color.black) {
            this.glowColor = contestColor;
            this.environmentColor = GetOffsetColor(contestColor, 0.3d);
        }

        this.EnvironmentMesh.material.SetColor("_MainColor", this.environmentColor);

        this.Glow1.gameObject.SetActive(false);
        this.Glow2.gameObject.SetActive(false);

        // The particles keep the base color's glow even when a contest color is set.
        this.Glow1.startColor = GetOffsetColor(color, 0.5d, true);
        this.Glow2.startColor = GetOffsetColor(color, 0.5d, true);

        this.Glow1.gameObject.SetActive(true);
        this.Glow2.gameObject.SetActive(true);

        for (int i = 0; i < this.GlowMeshes.Length; i++) {
            MeshRenderer glowMesh = this.GlowMeshes[i];
            foreach (var mat in glowMesh.materials) {
                if (mat.name.Contains("Glow")) {
                    mat.color = this.glowColor;
                }
            }
        }

        // Each call restarts the falloff from -7 toward 5, replacing any tween still running.
        this.hexFalloffTween = new BasicTween(-7f, 5f, 0.75f, Ease.QuartEaseInOut, 0f);
        this.HexGridMesh.material.SetColor("_Color", this.glowColor);
        this.HexGridMesh.material.SetFloat("_Falloff", this.hexFalloffTween.from);

        this.isContest = !this.isContest;
    }

    public Color GetOffsetColor(Color color, double luminosity, bool boostSaturation = false) {
        HSLColor hsl = new HSLColor(color);

        hsl.Luminosity = luminosity;
        // Only colored inputs get full saturation; a grey with saturation 0 stays grey at the new
        // luminosity.
        if (boostSaturation && hsl.Saturation > 0d)
            hsl.Saturation = 1d;

        return hsl.GetColor();
    }
}

/*
 * Scrolls a mesh's screen texture sideways every frame. The horizontal offset grows by speed and
 * the vertical offset stays at 0.2.
 */
using UnityEngine;

public class ArenaScreenMaterialAnimator : MonoBehaviour
{
    public MeshRenderer Mesh;
    public float speed;

    private Material mScreenMaterial;
    private float mCurrXoffset;

    // Use this for initialization
    public void Awake()
    {
        // Renderer.material gives this renderer its own material instance, so other renderers
        // sharing the material do not scroll.
        mScreenMaterial = Mesh.material;
    }

    // Update is called once per frame
    public void Update()
    {
        if (mScreenMaterial == null)
            return;

        // The step is applied per frame, not per second, so the scroll rate depends on frame rate.
        mCurrXoffset += speed;
        mScreenMaterial.mainTextureOffset = new Vector2(mCurrXoffset, 0.2f);
        // Subtracting 100 keeps the offset bounded, and the texture position is unchanged as long
        // as the texture repeats.
        if (mCurrXoffset > 100.0f)
            mCurrXoffset -= 100.0f;
    }
}

/*
 * Scrolls a row of fog image tiles leftward each frame, wrapping tiles that leave the left edge to
 * the far right, while the CanvasGroup alpha pulses on a sine wave.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fog for single player
/// </summary>
public class SinglePlayerFog : MonoBehaviour
{
    [SerializeField]
    private GameObject[] fogTiles;

    private float alphaAngle;

    public float scrollSpeed = 2;
    public float alphaSpeed = 0.2f;
    public float alphaThreshold = 0.2f;

    public void Init(Color fogColor)
    {
        // Tiles stay fully opaque; all fading comes from the CanvasGroup.
        fogColor.a = 1;
        for (int count = 0; count < fogTiles.Length; count++)
        {
            Image tileImage = fogTiles[count].GetComponent<Image>();
            tileImage.color = fogColor;
        }
    }

    public void Update()
    {
        for (int count = 0; count < fogTiles.Length; count++)
        {
            GameObject tile = fogTiles[count];

            tile.transform.localPosition = new Vector3(tile.transform.localPosition.x - scrollSpeed, tile.transform.localPosition.y, 0);

            // Movement is per frame, not scaled by deltaTime. With 4 tiles 100 wide, a tile at x
            // -101 jumps to 299.
            if (tile.transform.localPosition.x < -TileWidth)
            {
                tile.transform.localPosition = new Vector3(tile.transform.localPosition.x + (TileWidth * (fogTiles.Length)), tile.transform.localPosition.y, 0);

            }
        }

        // With alphaThreshold 0.2 the alpha swings between 0.6 and 1.0.
        GetComponent<CanvasGroup>().alpha = 1 - alphaThreshold + (Mathf.Sin(alphaAngle) * alphaThreshold);
        alphaAngle += alphaSpeed;
    }

    float TileWidth
    {
        get
        {
            // Uses the first tile's width, so every tile is expected to share it.
            return fogTiles[0].GetComponent<RectTransform>().sizeDelta.x;
        }
    }
}

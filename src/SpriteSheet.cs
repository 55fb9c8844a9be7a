/*
 * Plays a sprite-sheet animation on a RawImage child by moving its uvRect from cell to cell of one
 * texture. OnEnable and Start get the RawImage and reset playback, and Update advances a
 * fractional frame counter by FPS and hands the whole frame to SetFrame. While the editor is not
 * playing, frame 0 is shown instead. Play, Pause, Stop and Reset only change the counters and the
 * playing flag, which the next Update acts on.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SpriteSheet : MonoBehaviour
{
    public enum Mode
    {
        Cells,
        Pixels
    }

    public Texture texture;
    public Material material;

    public Color color = Color.white;

    public Mode mode;
    public int width = 3;
    public int height = 3;
    public int frames = 9;

    public int FPS = 24;

    public float delay;

    public bool loop;
    public bool playOnEnable;
    public bool holdLastFrame;

    private RawImage rawImage;

    private int frame;

    private bool playing;
    private float currentFrame;
    private float delayCounter;

    void OnEnable()
    {
        // Stretches the image over the whole parent rect: full anchors and zero offset and size.
        rawImage = gameObject.FindOrAddHidden<RawImage>("RawImage");
        rawImage.rectTransform.anchorMin = new Vector2(0, 0);
        rawImage.rectTransform.anchorMax = new Vector2(1, 1);
        rawImage.rectTransform.anchoredPosition = new Vector2(0, 0);
        rawImage.rectTransform.sizeDelta = new Vector2(0, 0);
        rawImage.material = material;

        Stop();

        if (playOnEnable)
        {
            Play();
        }
    }

    void Start()
    {
        // Start gets the image again with FindHidden, then restarts playback, so playOnEnable play
        // restarts here after OnEnable.
        rawImage = gameObject.FindHidden<RawImage>("RawImage");

        Stop();

        if (playOnEnable)
        {
            Play();
            // Runs one Update at once so the first frame is set without waiting a tick.
            Update();
        }
    }

    void SetFrame(int frame)
    {
        {
            // Reads rawImage.texture, so Update must copy the texture in first; with no texture or
            // a non-positive width or height nothing changes.
            if (rawImage.texture && width > 0 && height > 0)
            {
                // A negative frame hides the image, as during the start delay.
                if (frame < 0)
                {
                    SetImageEnabled(false);
                    return;
                }
                int textureWidth = rawImage.texture.width;
                int textureHeight = rawImage.texture.height;

                int horizontalCells, verticalCells;
                float u, v;

                if (mode == Mode.Cells)
                {
                    horizontalCells = width;
                    verticalCells = height;
                    u = 1.0f / width;
                    v = 1.0f / height;
                }
                else
                {
                    // In Pixels mode width and height are a cell's pixel size, e.g. 128x128 cells
                    // on a 512x256 texture give 4 columns, 2 rows, u 0.25, v 0.5.
                    horizontalCells = Mathf.FloorToInt(textureWidth / width);
                    verticalCells = Mathf.FloorToInt(textureHeight / height);
                    u = (float)width / (float)textureWidth;
                    v = (float)height / (float)textureHeight;
                }

                int x = frame % horizontalCells;
                int y = frame / horizontalCells;

                // Frames past the last full row hide the image.
                if (y >= verticalCells)
                {
                    SetImageEnabled(false);
                    return;
                }

                float uOffset, vOffset;

                // Origin is different in Unity and OpenGL/DirectX
                uOffset = x * u;
                // Row 0 is the top of the texture: in Cells 3x3, frame 4 gives x 1, y 1, vOffset 1
                // - 2/3 = 1/3.
                vOffset = 1.0f - ((y + 1) * v);

                rawImage.uvRect = new Rect(uOffset, vOffset, u, v);

                SetImageEnabled(true);
            }
        }
    }

    void Update()
    {
        rawImage.texture = texture;
        rawImage.color = color;
        rawImage.material = material;

        // If in editor and not playing
        if (Application.isEditor && !Application.isPlaying)
        {
            SetImageEnabled(true);
            SetFrame(0);
            return;
        }

        if (playing)
        {
            if (frames > 0)
            {
                // Until delayCounter reaches delay, time goes into the counter and the image stays
                // hidden.
                if (delay > 0 && delayCounter < delay)
                {
                    delayCounter += Time.deltaTime;
                    SetFrame(-1);
                    return;
                }

                // E.g. at 24 FPS a 0.05 s frame advances 1.2 frames.
                currentFrame += Time.deltaTime * FPS;

                if (currentFrame >= frames)
                {
                    if (loop)
                    {
                        // Keeps the fraction: with 9 frames, 9.6 becomes 0.6, showing frame 0.
                        currentFrame %= frames;
                    }
                    else
                    {
                        Stop();
                        return;
                    }
                }

                SetFrame((int)Mathf.FloorToInt(currentFrame));
            }
        }
    }

    public void Reset()
    {
        delayCounter = 0;
        currentFrame = 0;
        Play();
    }

    public void Play()
    {
        playing = true;
        // With a delay the image stays hidden until the delay has passed.
        SetImageEnabled(delay <= 0);
    }

    public void Pause()
    {
        playing = false;
    }

    public void Stop()
    {
        playing = false;
        delayCounter = 0;
        currentFrame = 0;
        if (holdLastFrame)
        {
            // Shows the last frame instead of hiding the image.
            SetFrame(frames - 1);
        }
        else
        {
            SetImageEnabled(false);
        }
    }

    void SetImageEnabled(bool enabled)
    {
        rawImage.enabled = enabled;
    }
}

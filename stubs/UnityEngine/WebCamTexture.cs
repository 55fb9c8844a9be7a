// Stand-in for UnityEngine.WebCamTexture: a stand-in camera whose frames are the image file named by the
// GAME_WEBCAM_IMAGE setting (decoded with StbImageSharp, read again when the file changes). With the
// setting unset there is no camera device. Until the first frame the texture is 16x16, as in Unity.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class WebCamTexture : Texture
    {
        internal const string kDeviceName = "Stand-in Camera";
        private const int kNoFrameSize = 16;

        private bool m_Playing;
        private Color32[] m_Pixels;
        private string m_LoadedPath;
        private DateTime m_LoadedStamp;
        private int m_LastFrameChecked = -1;

        public WebCamTexture() : this("", 0, 0, 0) { }
        public WebCamTexture(string deviceName) : this(deviceName, 0, 0, 0) { }
        public WebCamTexture(int requestedWidth, int requestedHeight) : this("", requestedWidth, requestedHeight, 0) { }
        public WebCamTexture(int requestedWidth, int requestedHeight, int requestedFPS) : this("", requestedWidth, requestedHeight, requestedFPS) { }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) : this(deviceName, requestedWidth, requestedHeight, 0) { }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName ?? "";
            this.requestedWidth = requestedWidth;
            this.requestedHeight = requestedHeight;
            this.requestedFPS = requestedFPS;
            m_Width = kNoFrameSize;
            m_Height = kNoFrameSize;
        }

        private static string ImagePath => Environment.GetEnvironmentVariable("GAME_WEBCAM_IMAGE");

        public static WebCamDevice[] devices
        {
            get
            {
                if (string.IsNullOrEmpty(ImagePath)) return new WebCamDevice[0];
                return new[] { new WebCamDevice { m_Name = kDeviceName, m_IsFrontFacing = false } };
            }
        }

        public string deviceName { get; set; }
        public int requestedWidth { get; set; }
        public int requestedHeight { get; set; }
        public float requestedFPS { get; set; }
        public bool isPlaying => m_Playing;
        public bool isReadable => true;
        /// <summary>
        /// These are fixed at 0 and unmirrored in this stub. Unity reports the camera's actual
        /// rotation and vertical mirroring, which on mobile devices often differ from these values.
        /// </summary>
        public int videoRotationAngle => 0;
        public bool videoVerticallyMirrored => false;

        // True once a frame is available while the camera plays (the stand-in camera gives one every frame).
        public bool didUpdateThisFrame
        {
            get
            {
                if (!m_Playing) return false;
                Refresh();
                return m_Pixels != null;
            }
        }

        public void Play()
        {
            if (string.IsNullOrEmpty(ImagePath))
            {
                Debug.LogError("Couldn't find a camera device: GAME_WEBCAM_IMAGE is not set");
                return;
            }
            m_Playing = true;
            m_LastFrameChecked = -1;
            Refresh();
        }

        /// <summary>
        /// Pause and Stop do the same thing in this stub: they only end the per-frame refresh and
        /// keep the last frame's pixels. In Unity, Pause keeps the camera open and Stop releases
        /// it.
        /// </summary>
        public void Pause() { m_Playing = false; }
        public void Stop() { m_Playing = false; }

        // Reads the image again when the setting or the file changed (at most once a frame).
        private void Refresh()
        {
            int frame = Time.frameCount;
            if (frame == m_LastFrameChecked && m_Pixels != null) return;
            m_LastFrameChecked = frame;
            string path = ImagePath;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                if (m_Pixels == null && path != m_LoadedPath) Debug.LogError("Camera image not found: " + path);
                m_LoadedPath = path;
                return;
            }
            DateTime stamp = File.GetLastWriteTimeUtc(path);
            if (path == m_LoadedPath && stamp == m_LoadedStamp && m_Pixels != null) return;
            m_LoadedPath = path;
            m_LoadedStamp = stamp;
            Color32[] pixels;
            int w, h;
            byte[] data;
            try
            {
                data = File.ReadAllBytes(path);
            }
            catch (IOException e)
            {
                Debug.LogError("Camera image can't be read: " + e.Message);
                return;
            }
            if (!Texture2D.Decode(data, out pixels, out w, out h))
            {
                Debug.LogError("Camera image is no image: " + path);
                return;
            }
            m_Width = w;
            m_Height = h;
            m_Pixels = pixels;
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Pixels == null || x < 0 || y < 0 || x >= m_Width || y >= m_Height) return new Color(0f, 0f, 0f, 0f);
            return m_Pixels[y * m_Width + x];
        }

        public Color[] GetPixels()
        {
            Color32[] src = GetPixels32();
            Color[] result = new Color[src.Length];
            for (int i = 0; i < src.Length; i++) result[i] = src[i];
            return result;
        }

        public Color32[] GetPixels32() => GetPixels32(null);

        // The current frame's pixels, rows bottom-up; into colors when it is given and large enough.
        public Color32[] GetPixels32(Color32[] colors)
        {
            int n = m_Width * m_Height;
            if (colors == null || colors.Length < n) colors = new Color32[n];
            if (m_Pixels != null) Array.Copy(m_Pixels, colors, Math.Min(n, m_Pixels.Length));
            else Array.Clear(colors, 0, n);
            return colors;
        }
    }
}

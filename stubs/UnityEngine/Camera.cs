// Stand-in for UnityEngine.Camera: a camera's settings (nothing is drawn) and the projections between
// world, viewport and screen worked out from its transform, field of view or orthographic size.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        VertexLit = 0,
        Forward = 1,
        DeferredLighting = 2,
        DeferredShading = 3,
    }

    public sealed class Camera : Behaviour
    {
        private float m_Aspect = -1f;

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public float depth { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowHDR { get; set; }
        public bool hdr { get { return allowHDR; } set { allowHDR = value; } }
        public bool allowMSAA { get; set; } = true;
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public int targetDisplay { get; set; }

        /// <summary>
        /// Always null in this stub, since nothing is rendered; in Unity it is the camera currently
        /// rendering, during its rendering callbacks.
        /// </summary>
        public static Camera current => null;

        // The first enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                // Falling back to the first enabled camera is stub behaviour; Unity returns null
                // when no enabled camera is tagged MainCamera.
                Camera any = null;
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (!c.enabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (any == null) any = c;
                }
                return any;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c.enabled) list.Add(c);
                }
                return list.ToArray();
            }
        }

        public static int allCamerasCount => allCameras.Length;

        // ---- size -------------------------------------------------------------------------------

        private float TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private float TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public Rect pixelRect
        {
            get
            {
                Rect r = rect;
                float x0 = Mathf.Clamp01(r.xMin), y0 = Mathf.Clamp01(r.yMin), x1 = Mathf.Clamp01(r.xMax), y1 = Mathf.Clamp01(r.yMax);
                return new Rect(x0 * TargetWidth, y0 * TargetHeight, (x1 - x0) * TargetWidth, (y1 - y0) * TargetHeight);
            }
            set
            {
                rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight);
            }
        }

        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;

        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { m_Aspect = value; }
        }

        public void ResetAspect() { m_Aspect = -1f; }

        // ---- matrices ---------------------------------------------------------------------------

        private Vector3 Position => transform != null ? transform.position : Vector3.zero;
        private Quaternion Rotation => transform != null ? transform.rotation : Quaternion.identity;

        // Camera space as Unity defines it: looking down -z.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(Position, Rotation, Vector3.one).inverse;
                m.m20 = -m.m20; m.m21 = -m.m21; m.m22 = -m.m22; m.m23 = -m.m23;
                return m;
            }
        }

        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (orthographic)
                {
                    float w = orthographicSize * aspect;
                    return Matrix4x4.Ortho(-w, w, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
        }

        // ---- projections ------------------------------------------------------------------------

        // A camera-local point (+z forward) to viewport coordinates, z kept as the distance along forward.
        private Vector3 LocalToViewport(Vector3 p)
        {
            float hx, hy;
            if (orthographic)
            {
                hy = orthographicSize;
                hx = hy * aspect;
            }
            else
            {
                float z = System.Math.Abs(p.z) < 1e-6f ? 1e-6f : p.z;
                hy = z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                hx = hy * aspect;
            }
            return new Vector3((p.x / hx + 1f) * 0.5f, (p.y / hy + 1f) * 0.5f, p.z);
        }

        private Vector3 ViewportToLocal(Vector3 v)
        {
            float hx, hy;
            if (orthographic)
            {
                hy = orthographicSize;
            }
            else
            {
                hy = v.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            }
            hx = hy * aspect;
            return new Vector3((v.x * 2f - 1f) * hx, (v.y * 2f - 1f) * hy, v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(Rotation) * (position - Position);
            return LocalToViewport(local);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return Position + Rotation * ViewportToLocal(position);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            if (orthographic) return new Ray(near, Rotation * Vector3.forward);
            // A perspective ray here starts at the camera's position; Unity starts it on the near
            // clip plane, so the origins differ by the near-plane distance along the ray.
            return new Ray(Position, near - Position);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        // ---- drawing (none) ---------------------------------------------------------------------

        public void Render()
        {
        }

        public void RenderWithShader(Shader shader, string replacementTag)
        {
        }

        public void SetReplacementShader(Shader shader, string replacementTag)
        {
        }

        public void ResetReplacementShader()
        {
        }

        /// <summary>
        /// Copies fewer settings than Unity, which matches every camera setting and also the layer:
        /// here renderingPath, allowHDR, allowMSAA, eventMask, useOcclusionCulling, targetDisplay
        /// and the GameObject's layer are left as they were.
        /// </summary>
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            fieldOfView = other.fieldOfView;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            rect = other.rect;
            targetTexture = other.targetTexture;
            backgroundColor = other.backgroundColor;
            clearFlags = other.clearFlags;
            cullingMask = other.cullingMask;
            depth = other.depth;
            m_Aspect = other.m_Aspect;
            if (transform != null && other.transform != null)
            {
                transform.position = other.transform.position;
                transform.rotation = other.transform.rotation;
            }
        }
    }
}

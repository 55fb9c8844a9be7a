// Stand-in for UnityEngine.Graphics: GPU drawing calls. Nothing is drawn; Blit copies the source's pixels
// (scaled, nearest pixel, the material's effect not applied) into the destination render texture.
namespace UnityEngine
{
    public class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, (Material)null, -1);

        public static void Blit(Texture source, RenderTexture dest, Material mat) => Blit(source, dest, mat, -1);

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
            if (dest is null) return;
            Texture2D tex = source as Texture2D;
            if (!(tex is null))
            {
                dest.CopyFrom(tex);
                return;
            }
            RenderTexture rt = source as RenderTexture;
            if (!(rt is null) && !ReferenceEquals(rt, dest)) dest.CopyFrom(rt);
        }

        public static void Blit(Texture source, Material mat) { }
        public static void Blit(Texture source, Material mat, int pass) { }

        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
    }
}

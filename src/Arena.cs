/*
 * Builds a dish-shaped mesh cut from a sphere of the given radius, with its lowest point at the
 * origin and its rim height units above it, and lays ring and cross-line strips just above its
 * surface as extra submeshes. Awake calls Generate, which fills one vertex and uv array in fixed
 * blocks (dish, six rings, eight spokes), builds seven index lists that point into those blocks,
 * and hands the mesh to the MeshFilter and MeshCollider. The six line submeshes each get their own
 * material instance. Update drives their _Brightness and _Opacity through a small state machine
 * that PlayIntroAnim, DarkenArena and SetGlowBrightness steer. GetGroundYValueAtLocation and
 * GetGroundNormalAtLocation answer height and normal queries from the sphere formula, not from the
 * mesh.
 */
using System;
using UnityEngine;

/// <summary>
/// Generate reads materials 1 to 6 from the MeshRenderer, so the renderer must already carry at
/// least seven materials when Awake runs.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider))]
public class Arena : MonoBehaviour
{
    public float radius;       // 20f
    public float height;       // 1f
    public int sections;       // 60, arc sections around the top
    public int slices;         // 6, arc slices down the depth of the arena
    public float boundsRadius; // Sqrt(radius^2 - (radius - height)^2)

    public float randomOffset; // Random offset to create unique noise
    public GameObject Container;

    private const bool kSeparateLightGeo = true;

    /// <summary>
    /// 0 leaves the line materials untouched, 1 plays the intro set up by PlayIntroAnim, and 2 runs
    /// the flicker that the intro switches to when it ends.
    /// </summary>
    private int mAnimState = 0;
    private float mIntroAnimDuration = 1.0f;

    /// <summary>
    /// Layout written by Generate: slices rings of sections vertices from the rim inward, one
    /// centre pole, then six rings of 2 * sections (outer edge, then inner edge), then eight spokes
    /// of 2 * (slices + 1); every index list relies on these offsets.
    /// </summary>
    private Vector3[] vertices;
    private Vector2[] uv;

    private float mAnimTime = 0f;
    private Material mMaterial;
    private Material[] mLightLineMaterials;

    /// <summary>
    /// Extra brightness added to the flicker; SetGlowBrightness eases it, and it is only advanced
    /// and read while state 2 runs.
    /// </summary>
    private UserControlVariable mBrightness = new UserControlVariable(UserControlVariable.VariableType.MAX, 0f, 0f, 0f, 2f);

    /// <summary>
    /// Horizontal radius of the rim; with radius 20 and height 1 it is Sqrt(400 - 361) ≈ 6.245.
    /// Also the divisor that maps dish uvs into -1..1.
    /// </summary>
    private float mTopRadius;
    /// <summary>
    /// Angle below horizontal from the sphere centre at (0, radius, 0) to the rim, about 1.2525 rad
    /// for the defaults; the generators recompute the same value locally as radialSection.
    /// </summary>
    private float mInitialAngle;

    // Defaults
    public Arena()
    {
        this.radius = 20f;
        this.height = 1f;
        this.sections = 60;
        this.slices = 6;
        // Generate never reassigns boundsRadius, so it keeps the value set here or serialized,
        // whatever radius and height are later.
        boundsRadius = Mathf.Sqrt(this.radius * this.radius - (this.radius - this.height) * (this.radius - this.height));
    }

    private void Generate()
    {
        // Gives the intro noise an offset in 0..1000, drawn again each time the mesh is generated.
        randomOffset = (float)(UnityEngine.Random.value) * 1000f;

        mTopRadius = Mathf.Sqrt(Mathf.Pow(radius, 2) - Mathf.Pow(radius - height, 2));
        mInitialAngle = Mathf.Atan2(radius - height, mTopRadius); 
        // Arena base indices
        int arenaIndices = 0;
        int arenaTris = 0;

        // Sub-arenas 
        // Rings (outer and inner)
        arenaIndices = sections * 2 * 6; // Both edges of the six rings
        // Vertex budget for the overlays: each GenerateRings call writes three rings of outer plus
        // inner edges (2 * sections each), and each spoke writes a left and right vertex for every
        // slice plus one pair at the centre.
        arenaIndices += (slices + 1) * 2 * 8; // Both edges of the eight spokes
        arenaTris = sections * 6 * 6;
        arenaTris += slices * 6 * 8; // Spokes

        // Core slices
        vertices = new Vector3[slices * sections + 1 + arenaIndices];
        uv = new Vector2[vertices.Length];
        // Only fills the slices * sections ring vertices; the pole at index slices * sections is
        // not written and keeps the array default (0, 0, 0), the bottom of the dish.
        GenerateSlices(vertices, uv);

        // Sub-arenas

        float sliceWidth = 1.0f / slices; // used to space the rings out
        // Glow rings
        int secondaryIndex = slices * sections + 1;
        // The first call writes rings 0 to 2 (glow, 0.01 above the surface), the second rings 3 to
        // 5 (thinner lines, 0.02 above); AddRingTriangles picks rings by these positions. With
        // slices = 6 the radius fractions are 0.5, 7/6 and 0.9945.
        GenerateRings(sliceWidth * 3f, sliceWidth * 7f, 0.9945f, 0.03f, 0.01f, vertices, uv, secondaryIndex);
        // Each GenerateRings call consumes 6 * sections vertices.
        secondaryIndex += sections * 6;

        // Line rings
        GenerateRings(sliceWidth * 3f, sliceWidth * 7f, 0.9945f, 0.005f, 0.02f, vertices, uv, secondaryIndex);
        secondaryIndex += sections * 6;

        // Cross line glow
        GenerateSpoke(new Vector3(0, 0, 1), 0.25f, 0.01f, secondaryIndex, vertices, uv);
        // Each spoke takes (slices + 1) * 2 vertices; the four 0.25-wide glow spokes fill blocks 0
        // to 3 and the four 0.04-wide lines blocks 4 to 7, an order the cross-line index loops
        // below depend on.
        secondaryIndex += (slices + 1) * 2;
        GenerateSpoke(new Vector3(0, 0, -1), 0.25f, 0.01f, secondaryIndex, vertices, uv);
        secondaryIndex += (slices + 1) * 2;
        GenerateSpoke(new Vector3(1, 0, 0), 0.25f, 0.01f, secondaryIndex, vertices, uv);
        secondaryIndex += (slices + 1) * 2;
        GenerateSpoke(new Vector3(-1, 0, 0), 0.25f, 0.01f, secondaryIndex, vertices, uv);
        secondaryIndex += (slices + 1) * 2;
        
        // Cross lines
        GenerateSpoke(new Vector3(0, 0, 1), 0.04f, 0.02f, secondaryIndex, vertices, uv);
        secondaryIndex += (slices + 1) * 2;
        GenerateSpoke(new Vector3(0, 0, -1), 0.04f, 0.02f, secondaryIndex, vertices, uv);
        secondaryIndex += (slices + 1) * 2;
        GenerateSpoke(new Vector3(1, 0, 0), 0.04f, 0.02f, secondaryIndex, vertices, uv);
        secondaryIndex += (slices + 1) * 2;
        GenerateSpoke(new Vector3(-1, 0, 0), 0.04f, 0.02f, secondaryIndex, vertices, uv);

        Mesh mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;

        mesh.name = "Generated Arena";
        mesh.vertices = vertices;

        int[] triangles		= new int[slices * (sections * 2 - 1) * 6];

        // Each ring needs sections quads of six indices; the inner-circle lists hold two rings
        // each, the outer-circle lists one.
        int[] innerSeg		= new int[sections * 6 * 2];
        int[] innerSegGlow  = new int[sections * 6 * 2];

        int[] centerLinesSeg = new int[sections * 6];
        int[] centerLinesGlowSeg = new int[sections * 6];

        int[] crossLinesSeg = new int[slices * 6 * 4];
        int[] crossLinesGlowSeg = new int[slices * 6 * 4];

        // One instanced material per overlay submesh 1 to 6, in the same order.
        mLightLineMaterials = new Material[6];

        int vertexOffset = 0;
        // Dish triangles: each slice joins its ring to the next ring inward with two triangles per
        // section, and the innermost slice fans into the pole. The modulo wraps the last section
        // to vertex 0 of the ring; with 60 sections, sect 59 pairs with sect 0.
        for (int slice = 0; slice < slices; slice++)
        {
            for (int sect = 0; sect < sections; sect++)
            {
                int index0 = slice * sections + sect;
                int index2 = slice * sections + (sect + 1) % sections;

                if (slice == slices - 1) // center
                {
                    // The pole sits right after the slices * sections ring vertices.
                    int pole = (int)(slices * sections);
                    triangles[vertexOffset++] = pole;
                    triangles[vertexOffset++] = index2;
                    triangles[vertexOffset++] = index0;
                } else
                {
                    int index1 = (slice + 1) * sections + sect;
                    int index3 = (slice + 1) * sections + (sect + 1) % sections;

                    triangles[vertexOffset++] = index3;
                    triangles[vertexOffset++] = index2;
                    triangles[vertexOffset++] = index0;

                    triangles[vertexOffset++] = index1;
                    triangles[vertexOffset++] = index3;
                    triangles[vertexOffset++] = index0;
                }
            }
        }
        
        // Ring triangles
        int terrainIndex = slices * sections + 1;
        int innerIndex = 0;
        int innerIndexGlow = 0;
        int centerIndex = 0;
        int centerIndexGlow = 0;
        // ringOffset picks the ring by generation order: 0 and 1 are the inner glow rings, 2 the
        // glow at fraction 0.9945, 3 and 4 the thin inner lines, 5 the thin outer line. Calls that
        // share a list also share its write position through ref, so the second ring is appended
        // after the first.
        AddRingTriangles(ref innerIndexGlow, 0, terrainIndex, innerSegGlow);
        AddRingTriangles(ref innerIndexGlow, 1, terrainIndex, innerSegGlow);
        AddRingTriangles(ref centerIndexGlow, 2, terrainIndex, centerLinesGlowSeg);
        AddRingTriangles(ref innerIndex, 3, terrainIndex, innerSeg);
        AddRingTriangles(ref innerIndex, 4, terrainIndex, innerSeg);
        AddRingTriangles(ref centerIndex, 5, terrainIndex, centerLinesSeg);

        // Cross line triangles
        int crossLinesSegIndex = 0;
        int crossLinesGlowSegIndex = 0;

        // Skips the 12 * sections ring vertices to reach the first spoke block.
        terrainIndex += sections * 2 * 6;
        // Each glow spoke gives slices quads; vertices 2k and 2k + 1 are the two sides at step k,
        // so quad k joins steps k and k + 1, and the last quad reaches the centre pair at step
        // slices.
        for (int seg = 0; seg < 4; seg++)
        {
            int segOffset = (slices + 1) * 2 * seg;
            // Top
            for(int sect = 0; sect < slices; sect++)
            {
                
                int index3 = terrainIndex + segOffset + sect * 2 + 3;
                int index2 = terrainIndex + segOffset + sect * 2 + 2;
                int index1 = terrainIndex + segOffset + sect * 2 + 1;
                int index0 = terrainIndex + segOffset + sect * 2;

                crossLinesGlowSeg[crossLinesGlowSegIndex++] = index0;
                crossLinesGlowSeg[crossLinesGlowSegIndex++] = index2;
                crossLinesGlowSeg[crossLinesGlowSegIndex++] = index3;
                crossLinesGlowSeg[crossLinesGlowSegIndex++] = index1;
                crossLinesGlowSeg[crossLinesGlowSegIndex++] = index0;
                crossLinesGlowSeg[crossLinesGlowSegIndex++] = index3;
                
            }
        }

        // Same quad pattern for spoke blocks 4 to 7, the thin cross lines.
        for (int seg = 4; seg < 8; seg++)
        {
            int segOffset = (slices + 1) * 2 * seg;
            // Top
            for (int sect = 0; sect < slices; sect++)
            {

                int index3 = terrainIndex + segOffset + sect * 2 + 3;
                int index2 = terrainIndex + segOffset + sect * 2 + 2;
                int index1 = terrainIndex + segOffset + sect * 2 + 1;
                int index0 = terrainIndex + segOffset + sect * 2;

                crossLinesSeg[crossLinesSegIndex++] = index0;
                crossLinesSeg[crossLinesSegIndex++] = index2;
                crossLinesSeg[crossLinesSegIndex++] = index3;
                crossLinesSeg[crossLinesSegIndex++] = index1;
                crossLinesSeg[crossLinesSegIndex++] = index0;
                crossLinesSeg[crossLinesSegIndex++] = index3;

            }
        }

        // Store the triangles in the mesh
        mesh.uv = uv;
        // Submesh order must match the material order set by SetMaterials: ground, then line
        // before glow for the inner circle, the outer circle and the cross lines.
        mesh.subMeshCount = 7;
        mesh.SetTriangles(triangles, 0); // Main arena
        mesh.SetTriangles(innerSeg, 1); // Inner lines
        mesh.SetTriangles(innerSegGlow, 2); // Inner line glow
        mesh.SetTriangles(centerLinesSeg, 3); // Outer circle line
        mesh.SetTriangles(centerLinesGlowSeg, 4); // Outer circle line glow
        mesh.SetTriangles(crossLinesSeg, 5); // Cross lines
        mesh.SetTriangles(crossLinesGlowSeg, 6); // Cross line glow

        mesh.RecalculateNormals();

        MeshRenderer renderer = GetComponent<MeshRenderer>();
        // renderer.material and renderer.materials give this renderer its own material instances,
        // so the SetFloat calls below only change this arena.
        mMaterial = renderer.material;
        mLightLineMaterials[0] = renderer.materials[1];
        mLightLineMaterials[1] = renderer.materials[2];
        mLightLineMaterials[2] = renderer.materials[3];
        mLightLineMaterials[3] = renderer.materials[4];
        mLightLineMaterials[4] = renderer.materials[5];
        mLightLineMaterials[5] = renderer.materials[6];

        // The lines start dark and transparent until PlayIntroAnim and Update raise them.
        for(int j = 0; j < 6; j++)
        {
            // init all to zero!
            mLightLineMaterials[j].SetFloat("_Brightness", 0f);
            mLightLineMaterials[j].SetFloat("_Opacity", 0f);
        }

        // The collider is given the same mesh, with all seven submeshes.
        GetComponent<MeshCollider>().sharedMesh = mesh;
    }

    // Applies ring triangles to the given array
    // offset is the write position in the triangles array and is advanced
    // startIndex is the index of the first vertex of the rings
    // ringOffset selects the ring, counted from startIndex
    private void AddRingTriangles(ref int offset, int ringOffset, int startIndex, int[] triangles)
    {
        // Ring ringOffset occupies 2 * sections vertices from startIndex + ringOffset * 2 *
        // sections, outer edge first. With 60 sections, ring 3 at sect 59 uses outer 419 and 360
        // and inner 479 and 420, relative to startIndex. Six indices are written per section, and
        // the list must have room for them.
        for (int sect = 0; sect < sections; sect++)
        {
            // We need indicies for four verticies        |0|1|
            int index0 = startIndex + ringOffset * 2 * sections + sect;					// current location in the sections, at the outer ring       |2|3|
            int index1 = startIndex + ringOffset * 2 * sections + (sect + 1) % sections;	// next location in the sections, at the outer ring
            int index2 = startIndex + (ringOffset * 2 + 1) * sections + sect;			// current location in the sections, at the inner ring
            int index3 = startIndex + (ringOffset * 2 + 1) * sections + (sect + 1) % sections; // next location in the sections, at the innder ring

            triangles[offset++] = index3;
            triangles[offset++] = index1;
            triangles[offset++] = index0;

            triangles[offset++] = index2;
            triangles[offset++] = index3;
            triangles[offset++] = index0;
        }
    }

    private void GenerateSlices(Vector3[] verts, Vector2[] uvs)
    {
        // Slices step evenly in angle from the rim toward straight down (pi / 2), stopping one
        // step short, since the pole covers the end. y is the drop below the sphere centre, r the
        // horizontal radius, and radius - y the height above the dish bottom; at i = 0 that is r ≈
        // 6.245 and height 1.
        float radialSection = Mathf.Atan2(radius - height, mTopRadius);
        float radialEnd = Mathf.Atan2(1f, 0f);

        float radialDiference = (radialEnd - radialSection) / slices;
        for (int i = 0; i < slices; ++i)
        {
            float angle = radialSection + radialDiference * i;
            float y = Mathf.Sin(angle) * radius;
            float r = Mathf.Sqrt(radius * radius - y * y);
            GenerateSliceVerts(r, radius - y, i * sections, verts, uvs); 
        }
    }

    private void GenerateRings(float r0, float r1, float r2, float width, float heightOffset, Vector3[] verts, Vector2[] uvs, int index)
    {
        // The half width is scaled by Acos(1 - r), which grows with r; for r0 = 0.5 and width 0.03
        // it is 1.047 * 0.03 ≈ 0.031. The three rings are stored 2 * sections apart.
        GenerateRing(r0, Mathf.Acos(1f - r0) * width, heightOffset, verts, uv, index);
        GenerateRing(r1, Mathf.Acos(1f - r1) * width, heightOffset, verts, uv, index + sections * 2);
        GenerateRing(r2, Mathf.Acos(1f - r2) * width, heightOffset, verts, uv, index + sections * 4);
    }

    private void GenerateRing(float radiusPercent, float widthPercent, float heightOffset, Vector3[] verts, Vector2[] uvs, int index)
    {
        // radiusPercent runs in angle from 0 at the centre to 1 at the rim, and values above 1
        // land outside the rim on the same sphere. The edges sit at radiusPercent ± widthPercent *
        // Cos(radiusPercent); for 0.5 and 0.0314 that is 0.5276 outer and 0.4724 inner.
        float radialSection = Mathf.Atan2(radius - height, mTopRadius);
        float radialEnd = Mathf.Atan2(1f, 0f);

        // Generate the outer edge
        float angle = radialSection + (radialEnd - radialSection) * (1f - (radiusPercent + widthPercent * Mathf.Cos(radiusPercent)));
        float y = Mathf.Sin(angle) * radius;
        float r = Mathf.Sqrt(radius * radius - y * y);
        // The outer edge gets v = 0, and the inner edge, sections vertices later, v = 1.
        GenerateSliceVerts(r, radius - y + heightOffset, 0f, index, verts, uvs);

        // Generate the inner edge
        angle = radialSection + (radialEnd - radialSection) * (1f - (radiusPercent - widthPercent * Mathf.Cos(radiusPercent)));
        y = Mathf.Sin(angle) * radius;
        r = Mathf.Sqrt(radius * radius - y * y);
        GenerateSliceVerts(r, radius - y + heightOffset, 1f, index + sections, verts, uvs);
    }

    // Generates a single slice
    private void GenerateSliceVerts(float sliceRadius, float sliceY, int index, Vector3[] verts, Vector2[] uvs)
    {
        // Chosen by the five-argument calls. Places sections vertices evenly around a circle at
        // height sliceY, starting on +X; uv is x and z divided by the rim radius, so the dish maps
        // to -1..1 across its rim.
        for (int i = 0; i < sections; ++i)
        {
            

            float angle = i * (Mathf.PI * 2 / sections);
            float x = Mathf.Cos(angle) * sliceRadius;
            float z = Mathf.Sin(angle) * sliceRadius;
            uvs[index + i] = new Vector2(x / mTopRadius, z / mTopRadius);
            verts[index + i] = new Vector3(x, sliceY, z);
        }
    }

    // Generates a single slice
    private void GenerateSliceVerts(float sliceRadius, float sliceY, float v, int index, Vector3[] verts, Vector2[] uvs)
    {
        // Same circle, but u alternates 0, 1, 0, ... around the ring and v is fixed per edge. With
        // an even section count the wrap from the last vertex (u = 1) to the first (u = 0) keeps
        // the alternation; an odd count gives both u = 0.
        for (int i = 0; i < sections; ++i)
        {
            float angle = i * (Mathf.PI * 2 / sections);
            float x = Mathf.Cos(angle) * sliceRadius;
            float z = Mathf.Sin(angle) * sliceRadius;
            float u = i % 2;
            uvs[index + i] = new Vector2(u, v);
            verts[index + i] = new Vector3(x, sliceY, z);
        }
    }

    // Generates a single spoke
    private void GenerateSpoke(Vector3 dir, float width, float heightOffset, int index, Vector3[] verts, Vector2[] uvs)
    {
        // pointDir is dir turned 90 degrees in the XZ plane, so (0, 0, 1) gives (1, 0, 0);
        // vertices are offset ± width along it to give the strip its width.
        Vector3 pointDir = new Vector3(dir.z, 0, -dir.x);
        Vector3 vert;

        float radialSection = Mathf.Atan2(radius - height, mTopRadius);
        float radialEnd = Mathf.Atan2(1f, 0f);

        float radialDiference = (radialEnd - radialSection) / (slices);
        
        // Uses the same angle steps as GenerateSlices, so each pair lines up with a dish ring,
        // lifted by heightOffset; pair i goes to index + 2i on the +pointDir side and index + 2i +
        // 1 on the other.
        for (int i = 0; i < slices; i++)
        {
            float angle = radialSection + radialDiference * i;
            float y = Mathf.Sin(angle) * radius;
            float r = Mathf.Sqrt(radius * radius - y * y);

            uvs[index + i * 2] = new Vector2(i % 2, 0);
            vert = dir * r + pointDir * width;
            verts[index + i * 2] = new Vector3(vert.x, radius - y + heightOffset, vert.z);
            
            vert = dir * r - pointDir * width;
            uvs[index + i * 2 + 1] = new Vector2(i % 2, 1);
            verts[index + i * 2 + 1] = new Vector3(vert.x, radius - y + heightOffset, vert.z);
        }
        // The final pair sits at the centre, heightOffset above the pole, making 2 * (slices + 1)
        // vertices.
        uvs[index + slices * 2] = new Vector2(0f, 1f);
        vert = pointDir * width;
        verts[index + slices * 2] = new Vector3(vert.x, heightOffset, vert.z);
        vert = -pointDir * width;
        uvs[index + slices * 2 + 1] = new Vector2(0f, 0f);
        verts[index + slices * 2 + 1] = new Vector3(vert.x, heightOffset, vert.z);
    }

    public float GetGroundYValueAtLocation(Vector3 pos)
    {
        // Height of the sphere surface under pos, ignoring pos.y: radius - Sqrt(radius^2 - d^2),
        // with d the horizontal distance. At (3, _, 4) with radius 20 this is 20 - Sqrt(375) ≈
        // 0.635; d ≈ 6.245 gives the rim height 1. Past the rim it keeps rising, and the clamp
        // caps it at radius.
        float manitude = pos.x * pos.x + pos.z * pos.z;
        float radiusSq = radius * radius;
        manitude = Mathf.Min(radiusSq, manitude);
        return radius - (float)Math.Sqrt(radiusSq - manitude);
    }

    // Get the normal at a point on the arena
    public Vector3 GetGroundNormalAtLocation(Vector3 pos)
    {
        // Unit vector from the surface point toward the sphere centre at (0, radius, 0), pointing
        // up out of the bowl; at the origin it is (0, 1, 0). The local height shadows the field
        // and holds the surface y.
        float manitude = pos.x * pos.x + pos.z * pos.z;
        float radiusSq = radius * radius;
        manitude = Mathf.Min(radiusSq, manitude);
        float height = radius - (float)Math.Sqrt(radiusSq - manitude);
        Vector3 normal = new Vector3(-pos.x, radius - height, -pos.z);
        normal.Normalize();
        return normal;
    }

    public void SetGlowBrightness(float value, float duration)
    {
        // The eased value only moves and counts while Update is in state 2.
        mBrightness.PushControlValue(UserControlVariable.ValueEaseType.SLOW, value, duration);
    }

    public void PlayIntroAnim(float duration)
    {
        // Needs Generate to have filled the line materials; _Opacity is left as it was until the
        // next Update.
        mAnimState = 1;
        mAnimTime = 0f;
        mIntroAnimDuration = duration;
        for(int i = 0; i < 6; i++)
        {
            mLightLineMaterials[i].SetFloat("_Brightness", 0f);
        }
    }

    public void DarkenArena()
    {
        // Stops all animation; brightness drops to zero while _Opacity keeps its last value.
        mAnimState = 0;
        for (int i = 0; i < 6; i++)
        {
            mLightLineMaterials[i].SetFloat("_Brightness", 0f);
        }
    }

    public void SetMaterials(ArenaDesc desc)
    {
        MeshRenderer r = GetComponent<MeshRenderer>();
        // Order must match the submesh order in Generate. Only the ground material is loaded from
        // Resources under Arenas/; the others come straight from desc.
        r.materials = new Material[7] {
            Resources.Load<Material>("Arenas/" + desc.GroundMaterialPath),
            desc.InnerCircleLineMaterial,
            desc.InnerCircleGlowMaterial,
            desc.OuterCircleLineMaterial,
            desc.OuterCircleLineGlowMaterial,
            desc.CrossLineMaterial,
            desc.CrossLineGlowMaterial
        };

        // Re-reads the instanced materials so Update and the animation methods target the new set,
        // then resets the lines as Generate does.
        mMaterial = r.material;
        mLightLineMaterials[0] = r.materials[1];
        mLightLineMaterials[1] = r.materials[2];
        mLightLineMaterials[2] = r.materials[3];
        mLightLineMaterials[3] = r.materials[4];
        mLightLineMaterials[4] = r.materials[5];
        mLightLineMaterials[5] = r.materials[6];

        for (int j = 0; j < 6; j++)
        {
            // init all to zero!
            mLightLineMaterials[j].SetFloat("_Brightness", 0f);
            mLightLineMaterials[j].SetFloat("_Opacity", 0f);
        }
    }

    void Awake()
    {
        Generate();
    }

    // Update is called once per frame
    void Update()
    {
        // Animate the thing

        if (mAnimState == 1)
        {
            // Play intro animation
            mAnimTime += TimingManager.Instance.GetUpdateDeltaTime();

            // phase runs 0..1 over mIntroAnimDuration. Before 2/3 the noise sample is scaled by a
            // ceiling rising 0 to 1; after it the value is blended from the noise toward 1. Both
            // give the bare sample at phase 2/3, so nothing jumps: phase 0.4 gives 0.6 * noise,
            // phase 0.8 gives 0.4 + 0.6 * noise.
            if (mAnimTime < mIntroAnimDuration)
            {
                // animate the brightness
                float phase = mAnimTime / mIntroAnimDuration;
                if (phase < 0.6666667f)
                {
                    // Ramp up
                    float offsetA = 0f;
                    float offsetB = phase * 1.5f;

                    float alpha = offsetA + (offsetB - offsetA) * FractionalBrownianMotion.Sample(phase, randomOffset, 4.0f, 16, 0.5f, 2f, true, true, 2f);
                    for (int i = 0; i < 6; i++)
                    {
                        mLightLineMaterials[i].SetFloat("_Brightness", alpha);
                        mLightLineMaterials[i].SetFloat("_Opacity", alpha);
                    }
                }
                else
                {
                    // Settle towards full brightness
                    float phaseSp = (phase - 0.66666667f) * 3;
                    float offsetA = phaseSp;
                    float offsetB = 1f;

                    float alpha = offsetA + (offsetB - offsetA) * FractionalBrownianMotion.Sample(phase, randomOffset, 4.0f, 16, 0.5f, 2f, true, true, 2f);
                    for (int i = 0; i < 6; i++)
                    {
                        mLightLineMaterials[i].SetFloat("_Brightness", alpha);
                        mLightLineMaterials[i].SetFloat("_Opacity", alpha);
                    }
                }
            }
            else
            {
                // Opacity is pinned to 1 and state 2 takes over from the next frame; a duration of
                // zero or less lands here on the first frame.
                mAnimState = 2;
                mAnimTime = 0f;
                for (int i = 0; i < 6; i++)
                {
                    mLightLineMaterials[i].SetFloat("_Opacity", 1f);
                }
            }
        }
        else if (mAnimState == 2)
        {
            // animate flickering
            mAnimTime += TimingManager.Instance.GetUpdateDeltaTime() * 5f;
            // Time runs five times faster, so 0.8 + 0.15 * Sin swings between 0.65 and 0.95 with a
            // period of about 1.26 s, plus the eased SetGlowBrightness value.
            mBrightness.Update(TimingManager.Instance.GetUpdateDeltaTime());
            float brightness = 0.8f + (float)Math.Sin(mAnimTime) * 0.15f + mBrightness.GetValue();

            float shiftSpeed = 0.02f;
            float periodOfShift = shiftSpeed * 3f;
            float percentIn = periodOfShift * 0.5f;

            // Top and bottom are equal, so alpha equals brightness for every line material.
            float topBrightness = brightness;
            float botBrightness = brightness;

            for (int i = 0; i < 6; i++)
            {
                float alpha = topBrightness + (botBrightness - topBrightness);
                mLightLineMaterials[i].SetFloat("_Brightness", alpha);
            }
            // The ground material's two light colours are set to black on every flicker frame.
            mMaterial.SetColor("_LightColor1", Color.black);
            mMaterial.SetColor("_LightColor2", Color.black);
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        
    }

}

/*
 * Builds a dynamic mesh of quads on its own game object. Initialize creates the object, its
 * renderer and filter, and an empty shared mesh. For each batch, PrepareMesh sizes fresh vertex
 * and index arrays for a quad count and resets the write cursors, each add call appends one quad,
 * and FinalizeMesh uploads the arrays to the mesh. All four vertices of a quad share one position,
 * and the corner offsets go into the second UV set, so the quad has no area until something
 * applies those offsets. Meshes chain through mNext.
 */
using UnityEngine;

public class VFXMesh {
	public GameObject mGameObject;
	
	public MeshFilter mMeshFilter;

	public Vector3[] mPositions;
	public Vector3[] mNormals;
	public Vector2[] mUVs;
	public Vector2[] mUV2s;
	public Color32[] mColors;
	public int[] mIndicies;

	public VFXMesh mNext;

	/// <summary>
	/// Next vertex and index slots to write; PrepareMesh resets both, and each quad advances them
	/// by 4 and 6.
	/// </summary>
	private int mCurrentVert;
	private int mCurrentIndex;
	public string mLayer;

	public void Initialize()
    {
        mGameObject = new GameObject("VFXMesh");
        mGameObject.AddComponent<MeshRenderer>();
		
		mMeshFilter = mGameObject.AddComponent<MeshFilter>();
		mMeshFilter.sharedMesh = new Mesh ();
		mGameObject.GetComponent<Renderer>().sortingLayerName="TransparentUIFX";
		mLayer = "Default";
	}

	public void SetLayer(string layer)
	{
		if(!string.IsNullOrEmpty(layer))
		{
			mLayer = layer;
			mGameObject.layer = LayerMask.NameToLayer(layer);
		}
	}
	
	/// <summary>
	/// The arrays hold exactly numQuads quads and the add methods index them directly, so at most
	/// that many may be added before FinalizeMesh.
	/// </summary>
	public void PrepareMesh(int numQuads, bool hasNormals)
	{		
        mGameObject.SetActive(true);
          
		int numVerts = numQuads * 4;
		mPositions = new Vector3[numVerts];
		mUVs = new Vector2[numVerts];
		mUV2s = new Vector2[numVerts];
		mColors = new Color32[numVerts];
		mIndicies = new int[numQuads * 6];

		// The stretched add writes normals, so it needs hasNormals to be true.
		if(hasNormals)
		{
			mNormals = new Vector3[numVerts];			
		}
		else
		{
			mNormals = null;
		}
		mCurrentVert = 0;
		mCurrentIndex = 0;
	}
	
	public void AddBillBoardPolygon(Vector3 pos, float size, Color color)
	{
		// Triangles (0,2,3) and (0,3,1) of the four corners, which by UV run bottom-left,
		// bottom-right, top-left, top-right.
		mIndicies[mCurrentIndex++] = mCurrentVert;
		mIndicies[mCurrentIndex++] = mCurrentVert + 2;
		mIndicies[mCurrentIndex++] = mCurrentVert + 3;
		
		mIndicies[mCurrentIndex++] = mCurrentVert;
		mIndicies[mCurrentIndex++] = mCurrentVert + 3;
		mIndicies[mCurrentIndex++] = mCurrentVert + 1;
		
		float halfSize = size * 0.5f;
		mPositions[mCurrentVert] = pos;
		mUVs[mCurrentVert].x = 0;
		mUVs[mCurrentVert].y = 0;
		// The second UV stores each corner's offset of plus or minus half the size, e.g. size 2
		// gives corners from (-1,-1) to (1,1).
		mUV2s[mCurrentVert].x = -halfSize;
		mUV2s[mCurrentVert].y = -halfSize;
		mColors[mCurrentVert] = color;
		mCurrentVert++;
		
		mPositions[mCurrentVert] = pos;
		mUVs[mCurrentVert].x = 1;
		mUVs[mCurrentVert].y = 0;
		mUV2s[mCurrentVert].x = +halfSize;
		mUV2s[mCurrentVert].y = -halfSize;
		mColors[mCurrentVert] = color;
		mCurrentVert++;

		mPositions[mCurrentVert] = pos;
		mUVs[mCurrentVert].x = 0;
		mUVs[mCurrentVert].y = 1;
		mUV2s[mCurrentVert].x = -halfSize;
		mUV2s[mCurrentVert].y = +halfSize;
		mColors[mCurrentVert] = color;
		mCurrentVert++;

		mPositions[mCurrentVert] = pos;
		mUVs[mCurrentVert].x = 1;
		mUVs[mCurrentVert].y = 1;
		mUV2s[mCurrentVert].x = +halfSize;
		mUV2s[mCurrentVert].y = +halfSize;
		mColors[mCurrentVert] = color;
		mCurrentVert++;
	}
    public void AddStrechedBillBoardPolygon(Vector3 pos, Vector3 dir, float size, float stretch, Color color)
    {
        // The unit direction goes into every vertex normal; a zero dir gives a zero normal and no
        // stretch.
        float length = dir.magnitude;
        Vector3 lineNorm = dir.normalized;
		mIndicies[mCurrentIndex++] = mCurrentVert;
		mIndicies[mCurrentIndex++] = mCurrentVert + 2;
		mIndicies[mCurrentIndex++] = mCurrentVert + 3;
		
		mIndicies[mCurrentIndex++] = mCurrentVert;
		mIndicies[mCurrentIndex++] = mCurrentVert + 3;
		mIndicies[mCurrentIndex++] = mCurrentVert + 1;
		
		float uvSize = size * 0.5f;
		mPositions[mCurrentVert] = pos;
        mNormals[mCurrentVert] = lineNorm;
		mUVs[mCurrentVert].x = 0;
		mUVs[mCurrentVert].y = 0;
		mUV2s[mCurrentVert].x = -uvSize;
		mUV2s[mCurrentVert].y = -uvSize;
		mColors[mCurrentVert] = color;
        mCurrentVert++;
		
		mPositions[mCurrentVert] = pos;
        mNormals[mCurrentVert] = lineNorm;
		mUVs[mCurrentVert].x = 1;
		mUVs[mCurrentVert].y = 0;
		// Right-hand corners reach further by stretch times the dir length, e.g. size 1, stretch
		// 0.5 and length 4 span x from -0.5 to 2.5.
		mUV2s[mCurrentVert].x = uvSize + stretch * length;
		mUV2s[mCurrentVert].y = -uvSize;
		mColors[mCurrentVert] = color;
		mCurrentVert++;

		mPositions[mCurrentVert] = pos;
        mNormals[mCurrentVert] = lineNorm;
		mUVs[mCurrentVert].x = 0;
		mUVs[mCurrentVert].y = 1;
		mUV2s[mCurrentVert].x = -uvSize;
		mUV2s[mCurrentVert].y = +uvSize;
		mColors[mCurrentVert] = color;
		mCurrentVert++;

		mPositions[mCurrentVert] = pos;
        mNormals[mCurrentVert] = lineNorm;
		mUVs[mCurrentVert].x = 1;
		mUVs[mCurrentVert].y = 1;
		mUV2s[mCurrentVert].x = uvSize + stretch * length;
		mUV2s[mCurrentVert].y = uvSize;
		mColors[mCurrentVert] = color;
		mCurrentVert++;
	}
	public void FinalizeMesh()
	{
		// Clearing first keeps the new vertex arrays from being checked against the previous
		// triangle indices.
		mMeshFilter.sharedMesh.Clear ();
		mMeshFilter.sharedMesh.vertices = mPositions;
		mMeshFilter.sharedMesh.uv = mUVs;
		mMeshFilter.sharedMesh.uv2 = mUV2s;
		mMeshFilter.sharedMesh.colors32 = mColors;
		mMeshFilter.sharedMesh.normals = mNormals;
        mMeshFilter.sharedMesh.SetTriangles(mIndicies, 0);
    }
	
	public void ParentMeshToTransfrom(Transform transform)
	{
		// parent the mesh child object
		mGameObject.transform.localPosition = Vector3.zero;
		mGameObject.transform.localRotation = Quaternion.identity;
		// The local position and rotation are kept through the parenting, so the mesh sits at the
		// new parent's origin.
		mGameObject.transform.SetParent(transform, false);
	}
}

/*
 * Reverses submesh 0's indices at start, which flips each triangle's winding and so which side
 * faces out.
 */
using UnityEngine;

public class MeshReverser : MonoBehaviour {

	void Start () {
        MeshFilter mf = GetComponent<MeshFilter>();
        int[] tris = mf.mesh.GetIndices(0);

        System.Array.Reverse(tris);

        mf.mesh.SetIndices(tris, MeshTopology.Triangles, 0);
    }
}

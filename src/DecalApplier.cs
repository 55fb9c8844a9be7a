using UnityEngine;

/// <summary>
/// Helper class that overriddes a material's texture coordinate at run-time
/// for multipled decals to be applied, without using texture atlases.
/// </summary>
public class DecalApplier : MonoBehaviour {

	public string			MaterialName;
	public Texture2D		DecalTexture;

	// Use this for initialization
	void Start () {
		// The match is a substring test, so an empty name matches every material.
		if ( MaterialName != null ) {
			MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
			for ( int i = 0; i < renderers.Length; i++ ) {
				// Reading .materials gives per-renderer material instances, so only this object's
				// copies are retextured and shared assets are left unchanged.
				for ( int j = 0; j < renderers[i].materials.Length; j++ ) {
					if ( renderers[i].materials[j].name.Contains( MaterialName ) ) {
						renderers[i].materials[j].SetTexture( "_MainTex", DecalTexture );
					}
				}
			}
		}
	}
}

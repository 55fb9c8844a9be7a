/// <summary>
/// Copies a blade layer's crest texture and its main and reflect colors onto the dome's material.
/// </summary>
public class BladeTampoDome : UnityEngine.MonoBehaviour
{
	public UnityEngine.MeshRenderer Mesh;

	public void SetLayer(BladeLayer layer)
	{
		Mesh.material.SetTexture("_MainTex", layer.CrestTexture);
		
		UnityEngine.Color main = layer.GetMainColor();
		// Alpha is forced to 1 so both colors are opaque whatever alpha the layer supplies.
		main.a = 1.0f;
		UnityEngine.Color reflect = layer.GetReflectColor();
		reflect.a = 1.0f;

		Mesh.material.SetColor("_MainColor", main);
		Mesh.material.SetColor("_ReflectColor", reflect);
	}
}

using UnityEngine;

//! Updates the VFX effect's in the editor view.
[ExecuteInEditMode]
public class VFXEditorUpdate : MonoBehaviour
{
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {
    // With ExecuteInEditMode this also runs while editing, advancing effects by the frame delta.
    VFXEffectManager.Instance.Update(Time.deltaTime);
  }
}

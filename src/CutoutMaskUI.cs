using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Defines a UI element visible only through a UI.Mask (applies to UI elements residing
/// in the same Canvas only).
/// </summary>
public class CutoutMaskUI : Image
{
  private Material _baseMaterial;
  private Material _result;

  public override Material materialForRendering
  {
    get
    {
      // The copy keeps the stencil change off the shared base material. It is made again only
      // when the base material changes, so a rebuild doesn't leave a new material behind.
      if (_result != null && _baseMaterial == base.materialForRendering)
        return _result;
      _baseMaterial = base.materialForRendering;
      var result = new Material(_baseMaterial);
      // Inverting the stencil test draws this image only outside the mask's area.
      result.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
      _result = result;
      return result;
    }
  }
}

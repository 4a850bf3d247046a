using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Defines a UI element visible only through a UI.Mask (applies to UI elements residing
/// in the same Canvas only).
/// </summary>
public class CutoutMaskUI : Image
{
  public override Material materialForRendering
  {
    get
    {
      // The copy keeps the stencil change off the shared base material.
      var result = new Material(base.materialForRendering);
      // Inverting the stencil test draws this image only outside the mask's area.
      result.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
      return result;
    }
  }
}

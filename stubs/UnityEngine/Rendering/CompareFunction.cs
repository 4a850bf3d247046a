// Stand-in for UnityEngine.Rendering.CompareFunction: the stencil comparison src names, with Unity's value.
namespace UnityEngine.Rendering
{
    public enum CompareFunction { NotEqual = 6 }
}

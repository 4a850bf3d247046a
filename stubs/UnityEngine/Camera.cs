// Stand-in for UnityEngine.Camera and Canvas: an orthographic camera's projection onto the Screen (nothing is drawn).
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] float _orthographicSize = 5f;

        public float orthographicSize { get => _orthographicSize; set => _orthographicSize = value; }

        /// <summary>The enabled camera tagged "MainCamera", else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
            }
        }

        /// <summary>Orthographic: (0,0) is the bottom left of the view, (1,1) the top right;
        /// z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float viewHeight = 2f * orthographicSize;
            float viewWidth = viewHeight * Screen.width / Screen.height;
            return new Vector3(local.x / viewWidth + 0.5f, local.y / viewHeight + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }
    }

    public sealed class Canvas : Behaviour
    {
    }
}

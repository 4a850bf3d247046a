/*
 * Sits on each point object and reports edits back to the path once per frame, in edit mode too.
 * It copies the inspector anchor type into its Point and raises ChangedAnchorType. It raises Move
 * with its cached index when the local transform differs from the last values seen. The cached
 * index follows Point.ChangedIndex, so renumbering in Path changes the index it reports.
 */
namespace AlleNex.Path
{
    using UnityEngine;

    [ExecuteAlways]
    public class PathPointController : MonoBehaviour
    {
        [HideInInspector, SerializeField] private Point _point;
        /// <summary>
        /// Index sent with both events, kept current by IndexChanged.
        /// </summary>
        [SerializeField, HideInInspector] private int _index;
        [SerializeField] private AnchorType _anchorType;

        [SerializeField] private bool _updateTransform;

        /// <summary>
        /// Last local transform seen; compared with the live values to detect real edits.
        /// </summary>
        private Vector3 _localPosition;
        private Quaternion _localRotation;
        private Vector3 _localScale;

        public Point Point
        {
            get => _point;
            set => _point = value;
        }


        private void Start()
        {
            // Hides this component on controls, so only anchors show the anchor type field.
            if (_point.Index % 3 != 0)
                hideFlags = HideFlags.HideInInspector;

            _point.ChangedIndex += IndexChanged;
            _index = _point.Index;
        }

        private void Update()
        {
            if (_point.Type != _anchorType)
            {
                _point.Type = _anchorType;
                _point.ChangedAnchorType.Invoke(_index, _anchorType);
            }

            if (!transform.hasChanged)
                return;

            // Comparing local values ignores moves that come only from a parent, so a control
            // under a dragged anchor keeps its local position and raises no Move.
            if (transform.localPosition != _localPosition ||
                 transform.localRotation != _localRotation ||
                 transform.localScale != _localScale)
            {
                _localPosition = transform.localPosition;
                _localRotation = transform.localRotation;
                _localScale = transform.localScale;
                transform.hasChanged = false;

                // This skips one change caused by Path.CorrectControlPoint and clears the flag.
                // The cached local values take that change too, so it is not reported later.
                if (_point.LocalTransformChanged)
                {
                    _point.LocalTransformChanged = false;
                    return;
                }

                _point.Move?.Invoke(_index);
            }
        }

        private void OnDestroy()
        {
            _point.ChangedIndex -= IndexChanged;
        }
        


        public void IndexChanged(int newIndex)
        {
            _index = newIndex;
        }
    }
}

/*
 * Scene component that owns a Path and a GameObject for each of its points, so points can be
 * dragged in the scene. Each edit creates or destroys point objects here, then calls Path to
 * position, parent and renumber them, and raises PathModified. Each point created here is
 * subscribed to PointMoved and AnchorTypeChanged. Its PathPointController raises Move on a
 * transform change, and PointMoved then notifies listeners and realigns the opposite control.
 */
namespace AlleNex.Path
{
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Events;

    [ExecuteAlways]
    public class PathCreator : MonoBehaviour
    {
        [SerializeField, HideInInspector] private Path _path;

        [SerializeField, HideInInspector] public UnityEvent PathModified;
        /// <summary>
        /// Kept in step with the Path's own closed flag through SetPathClosed.
        /// </summary>
        [HideInInspector, SerializeField] private bool _pathClosed;
        [SerializeField, HideInInspector] private string _savePathName;
        [HideInInspector] public PathSavedData PathSaved;
        [HideInInspector, SerializeField] private bool _debugDraw = true;
        
        
        #region Properties
        public int SelectedSegmentIndex { get; set; } = -1;

        public bool PathClosed
        {
            get => _pathClosed;
            // Runs SetPathClosed, which creates or destroys the two closing point objects.
            set => SetPathClosed(value);
        }

        public string SavePathName
        {
            get => _savePathName;
            set => _savePathName = value;
        }

        public Path Path
        {
            get => _path;
            private set => _path = value;
        }
        
        public bool DebugDraw 
        {
            get => _debugDraw;
            set => _debugDraw = value;
        }
        #endregion

        #region Mono References

        private void OnEnable()
        {
            // Only hides point objects when DebugDraw is off; nothing here shows them again.
            if (!DebugDraw)
            {
                for (int i = 0; i < Path.NumPoints; i++)
                {
                    Path[i].PointTransform.gameObject.hideFlags = HideFlags.HideInHierarchy;
                }
            }
           
        }

        [ContextMenu("CreatePath")]
        public void CreateNewPath()
        {
            // An existing path is opened first so SetPathClosed destroys its closing controls, and
            // then the remaining point objects are destroyed.
            if (Path?.NumSegments > 0)
            {
                PathClosed = false;
                DeleteAllPoints();
            }
            
            // Creates points 0 to 3 as children of this object; the Path constructor then places
            // them around this object's position.
            var points = GeneratePointsAndSubscribe(0, 4, transform);
            
            Path = new Path(points, transform.position);
            // Parents each control to its anchor so dragging an anchor carries its control with
            // it.
            points[1].PointTransform.parent = points[0].PointTransform;
            points[2].PointTransform.parent = points[3].PointTransform;
            PathModified?.Invoke();
        }

        private void DeleteAllPoints()
        {
            // From the end, so each control point goes before the anchor that parents it.
            for (int i = Path.NumPoints - 1; i >= 0; i--)
            {
                DeleteAndUnsubscribe(i);
            }
        }

        private void SetPathClosed(bool value)
        {
            // A repeated value returns early, so closing points are never added or removed twice.
            if (_pathClosed == value) return;
            _pathClosed = value;

            if (_pathClosed)
            {
                // The two new objects take indices NumPoints and NumPoints+1; the first is
                // parented to the last anchor and the second to anchor 0.
                var points = GeneratePointsAndSubscribe(Path.NumPoints, 2, transform);
                points[0].PointTransform.parent = Path[Path.NumPoints - 1].PointTransform;
                points[1].PointTransform.parent = Path[0].PointTransform;

                Path.ChangeCloseValue(_pathClosed, points);
                PathModified?.Invoke();
            }
            else
            {
                // The objects are destroyed before Path drops the entries, since
                // DeleteAndUnsubscribe looks them up in the path by index.
                DeleteAndUnsubscribe(Path.NumPoints - 2);
                DeleteAndUnsubscribe(Path.NumPoints - 1);

                Path.ChangeCloseValue(_pathClosed);
                PathModified?.Invoke();
            }
        }

        public void CreateAndAdSegment(Vector3 position)
        {
            Path.AddSegment(GeneratePointsAndSubscribe(Path.NumPoints, 3, transform), position);
            PathModified?.Invoke();
        }

        public void CreateAndSplitSegment(Vector3 position, int segmentIndex)
        {
            // SplitSegment replaces the created points' Index with their insert positions,
            // segmentIndex*3+2 onward.
            Path.SplitSegment(GeneratePointsAndSubscribe(segmentIndex * 3 - 1, 3, transform), position, segmentIndex );
            PathModified?.Invoke();
        }

        public void DeleteSegment(int anchorIndex)
        {
            // Null means the path is already at its minimum size; nothing is destroyed then, but
            // PathModified still fires.
            var deletedPoints = Path.DeleteSegment(anchorIndex);
            if(deletedPoints != null)
            {
                // Destroyed Unity objects compare equal to null, so points whose objects are gone
                // are skipped.
                foreach (var point in deletedPoints.Where(point => point.PointTransform != null))
                {
                    point.Move.RemoveAllListeners();
                    DestroyImmediate(point.PointTransform.gameObject);
                }
            }
            PathModified?.Invoke();
        }

        public int GetClosestAnchorIndex(Vector3 point)
        {
            return Path.GetClosestAnchorIndex(point, transform.position);
        }

        public int GetClosestSegment(Vector3 mousePos, float minDstToSegment)
        {
            // Each curve is sampled at 50 steps; -1 means no segment is closer than minDstToSegment.
            var closestSegment = -1;
            // minDstToSegment shrinks each time a closer sample is found, so the result is the
            // segment holding the single nearest sample.
            for (int i = 0; i < Path.NumSegments; i++)
            {
                var p = Path.GetPointsPositionsInSegment(i);
                for (int step = 0; step <= 50; step++)
                {
                    float dst = Vector3.Distance(mousePos, BezierCurve.EvaluateCubic(p[0], p[1], p[2], p[3], step / 50f));
                    if (dst < minDstToSegment)
                    {
                        minDstToSegment = dst;
                        closestSegment = i;
                    }
                }
            }

            return closestSegment;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Creates count point objects named and indexed from index upward. Each gets a Point
        /// subscribed to this component and a PathPointController holding that same Point.
        /// </summary>
        private Point[] GeneratePointsAndSubscribe(int index, int count, Transform parent = null)
        {
            var points = new Point[count];
            for (int i = 0; i < count; i++)
            {
                var pointObject = new GameObject($"Point {index + i}");
                pointObject.transform.parent = parent;
                // ALIGNED matches the controller's default anchor type, so no change is reported at start.
                points[i] = new Point(pointObject.transform, index + i, AnchorType.ALIGNED);
                points[i].Move.AddListener(PointMoved);
                points[i].ChangedAnchorType.AddListener(AnchorTypeChanged);
                pointObject.AddComponent<PathPointController>().Point = points[i];
            }

            return points;
        }

        private void AnchorTypeChanged(int index, AnchorType anchorType)
        {
            // index is the controller's cached index, so this updates the Path entry at that list
            // position.
            Path[index].Type = anchorType;
        }

        /// <summary>
        /// Removes listeners and the scene object but not the Path entry; Path must drop that
        /// separately. DestroyImmediate is used because this also runs in edit mode.
        /// </summary>
        private void DeleteAndUnsubscribe(int index)
        {
            Path[index].Move.RemoveAllListeners();
            Path[index].ChangedAnchorType.RemoveAllListeners();
            DestroyImmediate(Path[index].PointTransform.gameObject);
        }
        #endregion

        #region Events Response
        [SerializeField]
        private void PointMoved(int index)
        {
            // Anchors need no correction, since their controls are child transforms and move with
            // them.
            if (index % 3 == 0)
            {
                PathModified?.Invoke();
                return;
            }
            // Same anchor rule as Path.CorrectControlPoint: indices 2 and 4 both belong to anchor
            // 3, and the last control of a closed path wraps to anchor 0.
            int anchorIndex  = (index + 1) % 3 == 0 ? index + 1 : index - 1;
            if(anchorIndex >= Path.NumPoints)
                anchorIndex = 0;
            PathModified?.Invoke();

            // BROKEN anchors let their two controls move independently.
            if(Path[anchorIndex].Type == AnchorType.BROKEN) return;
            Path.CorrectControlPoint(index);
        }
        #endregion
    }
}
